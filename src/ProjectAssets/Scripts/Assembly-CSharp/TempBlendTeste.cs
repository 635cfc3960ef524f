/*
 * Caches the UITexture on this object at start; pressing K then sets its material's _SecTex to tex
 * and _Blend to 1.
 */
using System;
using UnityEngine;


#pragma warning disable CS0618 // Type or member is obsolete
public class TempBlendTeste : MonoBehaviour {


	    private UITexture main;
    public Texture2D tex;

    void Start () {
        main = GetComponent<UITexture>();
    }

    void Update()
    {
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.K))
        {
            
            main.material.SetTexture("_SecTex", tex);
            main.material.SetFloat("_Blend", 1);
        }
    }

#pragma warning restore CS0618 // Type or member is obsolete
    }
