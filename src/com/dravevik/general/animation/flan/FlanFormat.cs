/*
 * Builds FlAnClip data either by loading a prepared clip asset through the loading manager or by
 * parsing a binary blob from a TextAsset. The parser reads the stream strictly in order: the two
 * slot maxima, the clip transform, the path-name table, the root layer, then each library timeline
 * with its labels and frames, and each frame's layers. BinaryReader reads little-endian values and
 * length-prefixed strings, so any writer must match this layout field by field.
 */
using System.IO;
using com.dravevik.general.animation.flan.data;
using com.dravevik.general.loading;
using com.dravevik.general.maths;
using com.dravevik.general.promises;
using UnityEngine;

namespace com.dravevik.general.animation.flan
{
    public class FlAnFormat
    {
        public static IPromise<FlAnClip> GetFromFlAnBinary(string file)
        {
            // Loads the single named resource and chains to ProcessFLAnDataSO, which unwraps the
            // clip from it.
            return LoadingManager.LoadResources(new string[] {file}, false).Then<FlAnClip>(ProcessFLAnDataSO);
        }

        private static IPromise<FlAnClip> ProcessFLAnDataSO(object arg)
        {
            // Takes the first loaded resource; if the argument is not a LoadedCollection holding a
            // FlAnClipAsset, an as-cast yields null and the member access throws
            // NullReferenceException.
            return Promise<FlAnClip>.Resolved(((arg as LoadedCollection).resources[0].resource as FlAnClipAsset)
                                                                                          .flAnClip);
        }
        
        public static FlAnClip FlAnClipFromTextAsset(TextAsset textData)
        {
            FlAnClip data = new FlAnClip();
            // Disposing the reader at the end of the block also closes the memory stream.
            using (BinaryReader _reader = new BinaryReader(new MemoryStream(textData.bytes)))
            {
                data.maxRef = _reader.ReadInt32();
                data.maxNonRef = _reader.ReadInt32();
                data.originalTransform = ReadAffineTransform(_reader);
                data.pathLibrary = ReadStringArray(_reader);
                data.root = ReadFlAnLayer(_reader);
                // Timelines follow in library order, so a timeline layer's libraryID is an index
                // into this array.
                int timelineLibraryLength = _reader.ReadInt32();
                data.timelineLibrary = new FlAnTimeline[timelineLibraryLength];
                for (int i = 0; i < timelineLibraryLength; i++)
                {
                    data.timelineLibrary[i] = ReadFlAnTimeline(_reader);
                }
            }
            return data;
        }

        private static string[] ReadStringArray(BinaryReader _reader)
        {
            int arrayLength = _reader.ReadInt32();
            string[] strArray = new string[arrayLength];
            for (int i = 0; i < arrayLength; i++)
            {
                strArray[i] = _reader.ReadString();
            }
            return strArray;
        }

        private static FlAnTimeline ReadFlAnTimeline(BinaryReader _reader)
        {
            FlAnTimeline timeline = new FlAnTimeline();
            timeline.maxImages = _reader.ReadInt32();
            int frameLabelCount = _reader.ReadInt32();
            timeline.frameLabelsNames = new string[frameLabelCount];
            timeline.frameLabelsFrames = new int[frameLabelCount];
            for (int i = 0; i < frameLabelCount; i++)
            {
                // Each label entry stores its frame number before its name.
                int frame = _reader.ReadInt32();
                string str = _reader.ReadString();
                timeline.frameLabelsNames[i] = str;
                timeline.frameLabelsFrames[i] = frame;
            }
            // The frame count also sizes the frames array, which the controller indexes with a
            // 1-based frame minus one.
            timeline.framesNum = _reader.ReadInt32();
            timeline.frames = new FlAnFrame[timeline.framesNum];
            for (int i = 0; i < timeline.framesNum; i++)
            {
                 timeline.frames[i] = ReadFlAnFrame(_reader);
            }
            return timeline;
        }

        private static FlAnFrame ReadFlAnFrame(BinaryReader _reader)
        {
            FlAnFrame frame = new FlAnFrame();
            frame.layersNum = _reader.ReadInt32();
            frame.layers = new FlAnLayer[frame.layersNum];
            for (int i = 0; i < frame.layersNum; i++)
            {
                frame.layers[i] = ReadFlAnLayer(_reader);
            }
            return frame;
        }

        private static AffineTransform ReadAffineTransform(BinaryReader _reader)
        {
            // Six floats in the order a, b, c, d, tx, ty.
            return new AffineTransform
            {
                a = _reader.ReadSingle(),
                b = _reader.ReadSingle(),
                c = _reader.ReadSingle(),
                d = _reader.ReadSingle(),
                tx = _reader.ReadSingle(),
                ty = _reader.ReadSingle()
            };
        }

        private static FlAnLayer ReadFlAnLayer(BinaryReader _reader)
        {
            // Field order on disk: library ID (int32), type (byte), path ID (int32), referencable
            // flag (byte, true only when 1), six-float transform, pivot X, pivot Y, alpha.
            return new FlAnLayer
            {
                libraryID = _reader.ReadInt32(),
                type = (FlAnLayerType) _reader.ReadByte(),
                pathID = _reader.ReadInt32(),
                referencable = _reader.ReadByte() == 1,
                matrix = ReadAffineTransform(_reader),
                pivotX = _reader.ReadSingle(),
                pivotY = _reader.ReadSingle(),
                alpha = _reader.ReadSingle()
            };
        }
        
    }
}
