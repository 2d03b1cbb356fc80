/*
 * Overwrites the per-character alpha of a TextMeshPro text directly in its mesh vertex colours:
 * SetCharacterAlphas takes values from an array, and SetCharacterAlphasFromPosition asks a
 * callback with each character's centre. Both walk the parsed characters, skip invisible ones,
 * keep each character's existing RGB, write the same colour to its quad's four vertices, and
 * finish with UpdateVertexData so the change reaches the rendered mesh.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace com.dravevik.general.utils
{
    public class TextMeshProUtils
    {
        public static void SetCharacterAlphas(TMP_Text textMesh, float[] alphas, float alphaForRemainingChars = 0)
        {
            // Tries to avoid NPEs in the editor causes by trying to modify text in the wrong thread.
            if(textMesh.IsDestroyed())
            {
                return;
            }

            TMP_TextInfo textInfo = textMesh.textInfo;
            Color32 newColor = textMesh.color;
            // Capped to the characterInfo array so indexing stays inside it.
            int textCount = textMesh.GetParsedText().Length;
            if (textInfo.characterInfo.Length < textCount)
            {
                textCount = textInfo.characterInfo.Length;
            }
            int newAlpha = 0;
            for (int charIndex = 0; charIndex < textCount; charIndex++)
            {
                if (textInfo.characterInfo[charIndex].isVisible)
                {
                    // Each material has its own mesh, so the colour array is looked up per
                    // character.
                    int meshIndex = textInfo.characterInfo[charIndex].materialReferenceIndex;
                    Color32[] colours = textInfo.meshInfo[meshIndex].colors32;

                    int vIndex = textInfo.characterInfo[charIndex].vertexIndex;


                    newColor = colours[vIndex];
                    // Characters without an array entry, including when alphas is null, get
                    // alphaForRemainingChars, by default 0, so they stay hidden.
                    byte alpha = (byte)(alphaForRemainingChars * 255);
                    if (alphas != null && charIndex < alphas.Length)
                    {
                        // newAlpha counts visible characters only, so in "a b" the letters take
                        // alphas[0] and alphas[1] and the space takes none; newAlpha never exceeds
                        // charIndex, so the check above keeps it in range. 0.5 becomes byte 127
                        // because the cast truncates 127.5.
                        alpha = (byte)(alphas[newAlpha] * 255);
                        newAlpha += 1;
                    }
                    newColor.a = alpha;

                    // apply the new alpha to each vertex (a quad is 4 vertices)
                    colours[vIndex] = newColor;
                    colours[vIndex + 1] = newColor;
                    colours[vIndex + 2] = newColor;
                    colours[vIndex + 3] = newColor;
                }
            }
            textMesh.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        }

        public static void SetCharacterAlphasFromPosition(TMP_Text textMesh, Func<Vector3, float> positionToAlpha)
        {
            // Tries to avoid NPEs in the editor causes by trying to modify text in the wrong thread.
            if (textMesh.IsDestroyed())
            {
                return;
            }

            TMP_TextInfo textInfo = textMesh.textInfo;
            Color32 newColor = textMesh.color;
            int textCount = textMesh.GetParsedText().Length;
            if (textInfo.characterInfo.Length < textCount)
            {
                textCount = textInfo.characterInfo.Length;
            }
            for (int charIndex = 0; charIndex < textCount; charIndex++)
            {
                if (textInfo.characterInfo[charIndex].isVisible)
                {
                    int meshIndex = textInfo.characterInfo[charIndex].materialReferenceIndex;
                    Color32[] colours = textInfo.meshInfo[meshIndex].colors32;
                    Vector3[] vertices = textInfo.meshInfo[meshIndex].vertices;

                    int vIndex = textInfo.characterInfo[charIndex].vertexIndex;


                    newColor = colours[vIndex];
                    // The quad's centre is the mean of its four vertices, shifted by the object's
                    // position only, so its rotation and scale are not applied.
                    Vector3 position = textMesh.transform.position + (vertices[vIndex] + vertices[vIndex + 1] + vertices[vIndex + 2] + vertices[vIndex + 3]) / 4f;
                    // TextMeshProWiper's callbacks clamp to 0 to 1, so a full 1 maps to 255.
                    byte alpha = (byte)(positionToAlpha(position) * 255);
                    newColor.a = alpha;

                    // apply the new alpha to each vertex (a quad is 4 vertices)
                    colours[vIndex] = newColor;
                    colours[vIndex + 1] = newColor;
                    colours[vIndex + 2] = newColor;
                    colours[vIndex + 3] = newColor;
                }
            }
            textMesh.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        }
    }
}
