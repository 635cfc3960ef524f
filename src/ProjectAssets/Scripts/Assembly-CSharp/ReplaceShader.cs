/*
 * On start, finds the shader named shaderName and assigns it to every material instance of this
 * object's renderer.
 */
using UnityEngine;

public class ReplaceShader : MonoBehaviour {

    public string shaderName;

    // Use this for initialization
    void Start () {

                Renderer render = this.GetComponent<Renderer>();
                Shader shader = Shader.Find(shaderName);
                foreach (Material rm in render.materials)
                    rm.shader = shader;

    }
}
