/*
 * Contract for text objects that expose a shared material, a canvas rebuild step and an instance
 * ID.
 */
using UnityEngine;
using UnityEngine.UI;


namespace TMPro
{
    public interface ITextElement
    {
        Material sharedMaterial { get; }

        void Rebuild(CanvasUpdate update);

        int GetInstanceID();
    }
}
