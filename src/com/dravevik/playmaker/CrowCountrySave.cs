/*
 * Saves and loads numbered save slots as BinaryFormatter files in a relative Saves folder.
 * GlobalsToBytes copies PlayMaker's global variables into a fresh FsmVariables and serializes it
 * with surrogates for Unity types. SaveToSlot wraps those bytes with scene, save-point name, time
 * and count in a CrowCountrySaveSlot, then serializes and writes it. Loading runs the other way:
 * LoadFromSlot reads and deserializes the slot, and BytesToGlobals turns its globalVarsBytes back
 * into variables and can push them into the live globals. Both reads bind types through
 * SaveTypeBinder, and the static currentSaveCount moves only when a caller asks.
 */
using System;
using System.IO;
using com.dravevik.general.serialization;
using HutongGames.PlayMaker;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using com.dravevik.playmaker;

namespace com.dravevik.playmaker
{
    /// <summary>
    /// One save file's content; globalVarsBytes is itself a serialized FsmVariables, so a file
    /// holds two nested BinaryFormatter payloads.
    /// </summary>
    [Serializable]
    public class CrowCountrySaveSlot
    {
        public byte[] globalVarsBytes;
        public byte[] screenshotBytes;
        public string lastSavePointScene;
        public string lastSavePointName;
        /// <summary>
        /// Filled from DateTime.Now.ToFileTimeUtc(), a count of 100-nanosecond intervals since 1601
        /// UTC.
        /// </summary>
        public long lastSaveTime;
        /// <summary>
        /// Stays 0 when the slot was saved with updateSaveCount false.
        /// </summary>
        public int lastSaveNumber;
    }
    public partial class CrowCountrySave
    {
        /// <summary>
        /// Built once on first use by GetSurrogateSelector, then reused by every formatter and by
        /// SaveTypeBinder.
        /// </summary>
        private static SurrogateSelector _surrogateSelector;
        /// <summary>
        /// SaveToSlot bumps this shared counter and LoadFromSlot copies a slot's number into it,
        /// each only when its updateSaveCount is true.
        /// </summary>
        public static int currentSaveCount = 0;

        /// <summary>
        /// Returns false on any exception while building or serializing the slot; otherwise it
        /// returns SaveBytes's result, which is false when the file can't be written.
        /// </summary>
        public static bool SaveToSlot(int slotID, byte[] globals, string scene, string name, bool updateSaveCount)
        {
            try
            {
                CrowCountrySaveSlot slot = new CrowCountrySaveSlot();
                slot.globalVarsBytes = globals;
                slot.lastSaveTime = System.DateTime.Now.ToFileTimeUtc();
                slot.lastSavePointName = name;
                slot.lastSavePointScene = scene;
                // With currentSaveCount 4, the slot gets number 5 and the counter becomes 5 before
                // the file is written.
                if (updateSaveCount)
                {
                    slot.lastSaveNumber = currentSaveCount + 1;
                    currentSaveCount = slot.lastSaveNumber;
                }
                byte[] slotBytes = SaveSlotToBytes(slot);
                string filePath = GetFilePath(slotID);
                bool result = SaveBytes(slotBytes, filePath);
                return result;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the file is absent or empty. A file that exists but fails to
        /// deserialize, or binds a type SaveTypeBinder rejects, throws out of this method, since
        /// nothing here catches it.
        /// </summary>
        public static CrowCountrySaveSlot LoadFromSlot(int slotID, bool updateSaveCount = false)
        {
            byte[] bytes = LoadBytes(GetFilePath(slotID));
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            else
            {
                CrowCountrySaveSlot slot = BytesToSaveSlot(bytes);
                if (updateSaveCount)
                {
                    // Passing true makes the next counted SaveToSlot continue numbering from this
                    // slot.
                    currentSaveCount = slot.lastSaveNumber;
                }
                return slot;
            }
        }

        /// <summary>
        /// Returns true only when the file existed and was deleted. A missing Saves folder, a
        /// missing file or a delete that throws gives false, and the exception is logged.
        /// </summary>
        public static bool DeleteSlot(int slotID)
        {
            string filePath = GetFilePath(slotID);
            if(!Directory.Exists("Saves"))
            {
                return false;
            }
            // GetFilePath yields only the file name, so the folder prefix is added here as in
            // SaveBytes and LoadBytes.
            filePath = "Saves/" + filePath;
            try{
                if(File.Exists(filePath))
                {
                    File.Delete(filePath);
                    return true;
                }
            }
            catch(System.Exception e){
                Debug.Log(e.ToString());
            }
            return false;
        }

        protected static string GetFilePath(int slotID)
        {
            // Slot 2 maps to save2.sav.
            return "save"+slotID+".sav";
        }

        #region Serialization methods
        /// <summary>
        /// The surrogates tell BinaryFormatter how to write and read these Unity types.
        /// SaveTypeBinder uses the same selector to decide which of them a save may contain.
        /// </summary>
        private static SurrogateSelector GetSurrogateSelector()
        {
            if (_surrogateSelector == null)
            {
                _surrogateSelector = new SurrogateSelector();
                _surrogateSelector.AddSurrogate(typeof(Vector4), new StreamingContext(StreamingContextStates.All), new Vector4SerializationSurrogate());
                _surrogateSelector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), new Vector3SerializationSurrogate());
                _surrogateSelector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), new Vector2SerializationSurrogate());
                _surrogateSelector.AddSurrogate(typeof(Color), new StreamingContext(StreamingContextStates.All), new ColorSerializationSurrogate());
                _surrogateSelector.AddSurrogate(typeof(GameObject), new StreamingContext(StreamingContextStates.All), new GameObjectSerializationSurrogate());
                _surrogateSelector.AddSurrogate(typeof(Object), new StreamingContext(StreamingContextStates.All), new ObjectSerializationSurrogate());
            }
            return _surrogateSelector;
        }

        // A save file is read back only as the types that a save writes, so a file changed on disk can't make the formatter build any other type.
        private class SaveTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                Type element = type;
                // Arrays are unwrapped to their element type first, so a Vector3[][] is checked as
                // Vector3.
                while (element != null && element.IsArray)
                {
                    element = element.GetElementType();
                }
                // Accepts primitives, enums, strings, the slot, FsmVariables, any NamedVariable
                // subtype, Rect, Quaternion and any type with a registered surrogate. A name that
                // doesn't resolve gives null and is rejected too, and the throw aborts the whole
                // Deserialize call.
                if (element == null || !(element.IsPrimitive || element.IsEnum || element == typeof(string) || element == typeof(CrowCountrySaveSlot) || element == typeof(FsmVariables)
                    || typeof(NamedVariable).IsAssignableFrom(element) || element == typeof(Rect) || element == typeof(Quaternion)
                    || GetSurrogateSelector().GetSurrogate(element, new StreamingContext(StreamingContextStates.All), out _) != null))
                {
                    throw new SerializationException("A save holds no " + typeName);
                }
                return type;
            }
        }

        //Adapted from PlaymakerGlobals
        // Having troubles with variables in a matrix not being re-set, so now setting them all manually. 
        public static void ApplyVarsCarefully(FsmVariables source, PMGlobalVarFilter filter = null)
        {
            if (source == null)
            {
                return;
            }

            // Writes go into the live PlayMakerGlobals instance, not into a copy; each typed list
            // is passed with the filter to ApplyVarsWithFilter.
            FsmVariables globals = PlayMakerGlobals.Instance.Variables;

            ApplyVarsWithFilter<FsmFloat>(source.FloatVariables, globals, filter);
            ApplyVarsWithFilter<FsmInt>(source.IntVariables, globals, filter);
            ApplyVarsWithFilter<FsmBool>(source.BoolVariables, globals, filter);
            ApplyVarsWithFilter<FsmGameObject>(source.GameObjectVariables, globals, filter);
            ApplyVarsWithFilter<FsmColor>(source.ColorVariables, globals, filter);
            ApplyVarsWithFilter<FsmVector2>(source.Vector2Variables, globals, filter);
            ApplyVarsWithFilter<FsmVector3>(source.Vector3Variables, globals, filter);
            ApplyVarsWithFilter<FsmRect>(source.RectVariables, globals, filter);
            ApplyVarsWithFilter<FsmQuaternion>(source.QuaternionVariables, globals, filter);
            ApplyVarsWithFilter<FsmObject>(source.ObjectVariables, globals, filter);
            ApplyVarsWithFilter<FsmMaterial>(source.MaterialVariables, globals, filter);
            ApplyVarsWithFilter<FsmTexture>(source.TextureVariables, globals, filter);
            ApplyVarsWithFilter<FsmString>(source.StringVariables, globals, filter);
            ApplyVarsWithFilter<FsmEnum>(source.EnumVariables, globals, filter);
            ApplyVarsWithFilter<FsmFloat>(source.FloatVariables, globals, filter);
            ApplyVarsWithFilter<FsmFloat>(source.FloatVariables, globals, filter);
            ApplyVarsWithFilter<FsmFloat>(source.FloatVariables, globals, filter);
            ApplyVarsWithFilter<FsmFloat>(source.FloatVariables, globals, filter);

            // Do arrays seperately
            for (int i = 0; i < source.ArrayVariables.Length; i++)
            {

                var _array = source.ArrayVariables[i];
                string varName = _array.Name;
                // A null filter applies every array; otherwise only names the filter includes.
                if (filter == null || filter.IsIncluded(varName))
                {
                    var existingArray = globals.FindFsmArray(varName);
                    // Saved arrays whose name has no matching global are skipped; no global array
                    // is created.
                    if (existingArray != null)
                    {
                        FsmArray newArray = source.ArrayVariables[i];
                        if (newArray != null)
                        {
                            object[] values = newArray.Values;
                            // Values are copied up to the existing length and the global array is
                            // not resized. Five saved values into a 3-slot array set indices 0 to
                            // 2 and drop the rest; two saved values leave index 2 as it was.
                            for (int j = 0; j < values.Length; j++)
                            {
                                if (j < existingArray.Length && j < values.Length)
                                {
                                    existingArray.Set(j, values[j]);
                                }
                            }
                            existingArray.SaveChanges();
                        }
                    }
                }
            }
        }


        //Adapted from PlaymakerGlobals
        // Having troubles with variables in a matrix not being re-set, so now setting them all manually. 
        private static void CloneVariablesCarefully(FsmVariables dest, PMGlobalVarFilter filter = null)
        {
            if (dest == null)
            {
                return;
            }

            // Reads from the live globals and replaces each list on dest with a filtered copy, so
            // dest's previous lists are discarded.
            FsmVariables globals = PlayMakerGlobals.Instance.Variables;

            dest.FloatVariables = CopyVarsWithFilter<FsmFloat>(globals.FloatVariables, filter);
            dest.IntVariables = CopyVarsWithFilter<FsmInt>(globals.IntVariables, filter);
            dest.BoolVariables = CopyVarsWithFilter<FsmBool>(globals.BoolVariables, filter);
            dest.GameObjectVariables = CopyVarsWithFilter<FsmGameObject>(globals.GameObjectVariables, filter);
            dest.ColorVariables = CopyVarsWithFilter<FsmColor>(globals.ColorVariables, filter);
            dest.Vector2Variables = CopyVarsWithFilter<FsmVector2>(globals.Vector2Variables, filter);
            dest.Vector3Variables = CopyVarsWithFilter<FsmVector3>(globals.Vector3Variables, filter);
            dest.RectVariables = CopyVarsWithFilter<FsmRect>(globals.RectVariables, filter);
            dest.QuaternionVariables = CopyVarsWithFilter<FsmQuaternion>(globals.QuaternionVariables, filter);
            dest.ObjectVariables = CopyVarsWithFilter<FsmObject>(globals.ObjectVariables, filter);
            dest.MaterialVariables = CopyVarsWithFilter<FsmMaterial>(globals.MaterialVariables, filter);
            dest.TextureVariables = CopyVarsWithFilter<FsmTexture>(globals.TextureVariables, filter);
            dest.StringVariables = CopyVarsWithFilter<FsmString>(globals.StringVariables, filter);
            dest.EnumVariables = CopyVarsWithFilter<FsmEnum>(globals.EnumVariables, filter);
            // Arrays go through the same generic copy here, unlike ApplyVarsCarefully, which
            // writes arrays by index.
            dest.ArrayVariables = CopyVarsWithFilter<FsmArray>(globals.ArrayVariables, filter);
        }

        public static byte[] GlobalsToBytes(PMGlobalVarFilter filter = null)
        {
            FsmVariables globals = PlayMakerGlobals.Instance.Variables;
            // SaveChanges runs on every global array, filtered or not, before the copy is taken.
            for (int i = 0; i < globals.ArrayVariables.Length; i++)
            {
                globals.ArrayVariables[i].SaveChanges();
            }
            // This copy, not the live globals object, is what gets serialized.
            FsmVariables clone = new FsmVariables();
            CloneVariablesCarefully(clone, filter);
         
            var bf = new BinaryFormatter();
            // BytesToGlobals sets the same selector when reading these bytes back.
            bf.SurrogateSelector = GetSurrogateSelector();
            using (var memStream = new MemoryStream())
            {
                bf.Serialize(memStream, clone);
                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Deserializes an FsmVariables written by GlobalsToBytes. With doSet false it only returns
        /// the result and leaves the live globals untouched, which lets callers inspect other
        /// slots.
        /// </summary>
        public static FsmVariables BytesToGlobals(byte[] bytes, bool doSet = true, PMGlobalVarFilter filter = null)
        {
            using (var memStream = new MemoryStream())
            {
                // The bytes are copied into the stream, and the stream is rewound to the start
                // before reading.
                memStream.Write(bytes, 0, bytes.Length);
                memStream.Seek(0, SeekOrigin.Begin);
                var bf = new BinaryFormatter();
                bf.SurrogateSelector = GetSurrogateSelector();
                bf.Binder = new SaveTypeBinder();
                FsmVariables slot = (FsmVariables)bf.Deserialize(memStream);

                if (doSet)
                {
                    ApplyVarsCarefully(slot, filter);
                }
                return slot;
            }
        }

        /// <summary>
        /// No surrogate selector here: the slot holds only primitives, strings and byte arrays,
        /// because the globals are already bytes by this point.
        /// </summary>
        protected static byte[] SaveSlotToBytes(CrowCountrySaveSlot slot)
        {
            var bf = new BinaryFormatter();
            using (var memStream = new MemoryStream())
            {
                bf.Serialize(memStream, slot);
                return memStream.ToArray();
            }
        }

        public static CrowCountrySaveSlot BytesToSaveSlot(byte[] bytes)
        {
            using (var memStream = new MemoryStream())
            {
                memStream.Write(bytes, 0, bytes.Length);
                memStream.Seek(0, SeekOrigin.Begin);
                var bf = new BinaryFormatter();
                bf.Binder = new SaveTypeBinder();
                CrowCountrySaveSlot slot = (CrowCountrySaveSlot)bf.Deserialize(memStream);
                // Slots with an empty save-point name or scene get fixed defaults, so callers can
                // count on both being non-empty.
                if (string.IsNullOrEmpty(slot.lastSavePointName))
                {
                    slot.lastSavePointName = "LOUNGE";
                }

                if (string.IsNullOrEmpty(slot.lastSavePointScene))
                {
                    slot.lastSavePointScene = "Scenes/Prefab/areas/Corridors/Save";
                }
                return slot;
            }
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file for the slot. Returns true only when the
        /// write completed; failures are logged rather than thrown, and the result is logged either
        /// way.
        /// </summary>
        protected static bool SaveBytes(byte[] bytes, string filePath)
        {
            filePath = "Saves/" + filePath;
            if(!Directory.Exists("Saves")) {
                Directory.CreateDirectory("Saves");
            }
            bool result = false;
            try
            {
                using FileStream fs = System.IO.File.Open(filePath, FileMode.Create);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
                result = true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            }
            Debug.Log("Result: " + result);
            return result;
        }

        /// <summary>
        /// Returns null when the file doesn't exist or opening it fails. The Saves folder is
        /// created if missing, even though nothing is written here.
        /// </summary>
        protected static byte[] LoadBytes(string filePath)
        {
            byte[] bytes = null;
            filePath = "Saves/" + filePath;
            if (!Directory.Exists("Saves"))
            {
                Directory.CreateDirectory("Saves");
            }
            try
            {
                if (File.Exists(filePath))
                {
                    using FileStream fs = System.IO.File.Open(filePath, FileMode.Open);
                    // The whole file is read into one buffer sized from the stream length.
                    bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    fs.Close();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            }
            Debug.Log("Result: " + bytes);
            return bytes;
        }
        #endregion
    }
}
