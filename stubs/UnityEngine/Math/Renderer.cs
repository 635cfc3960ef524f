// Stand-in for Unity (UnityEngine): Renderer family (Renderer, MeshRenderer, SpriteRenderer, LineRenderer), holding values only.
namespace UnityEngine
{
    /// <summary>
    /// Keeps a renderer's materials in one array; reading material or materials first swaps each
    /// shared entry for a copy named with " (Instance)", as Unity does.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] shared = new Material[] { new Material((Shader)null) };
        private bool instanced;

        public bool enabled = true;

        /// <summary>
        /// Always false here, while in Unity it is true when any camera renders this renderer.
        /// </summary>
        public bool isVisible { get { return false; } }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                if (shared.Length == 0) shared = new Material[1];
                shared[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                InstanceMaterials();
                return sharedMaterial;
            }
            set
            {
                instanced = true;
                sharedMaterial = value;
            }
        }

        public Material[] materials
        {
            get
            {
                InstanceMaterials();
                return sharedMaterials;
            }
            set
            {
                instanced = true;
                sharedMaterials = value;
            }
        }

        private void InstanceMaterials()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < shared.Length; i++)
            {
                if (shared[i] == null) continue;
                Material copy = new Material(shared[i]);
                copy.name = shared[i].name + " (Instance)";
                shared[i] = copy;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[] { Vector3.zero, Vector3.forward };

        public bool useWorldSpace = true;
        public Color startColor = Color.white;

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }
    }
}
