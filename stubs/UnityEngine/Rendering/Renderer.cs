// Stand-in for Unity's UnityEngine.Renderer: enabled flag and materials as plain values, nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] mats = new Material[0];
        [NonSerialized]
        private bool instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set
            {
                mats = mats.Length > 1 ? (Material[])mats.Clone() : new Material[1];
                mats[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value ?? new Material[0]; }
        }

        // As in Unity, reading material gives this renderer its own copies of its materials.
        public Material material
        {
            get
            {
                MakeInstances();
                return mats[0];
            }
            set
            {
                sharedMaterial = value;
                instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                MakeInstances();
                return (Material[])mats.Clone();
            }
            set
            {
                sharedMaterials = value;
                instanced = true;
            }
        }

        private void MakeInstances()
        {
            if (!instanced || mats.Length == 0)
            {
                mats = mats.Length == 0
                    ? new[] { new Material((Shader)null) }
                    : Array.ConvertAll(mats, m => m == null ? new Material((Shader)null) : new Material(m));
                instanced = true;
            }
        }
    }
}
