/*
 * Debug helper. DrawRect spawns a faint grey quad with its collider disabled, pushes it on a stack
 * and starts Fade by name. Fade waits 0.3 seconds, then pops and destroys the top object.
 * createSphere builds a prefab instance or a primitive sphere scaled uniformly by the radius.
 * isDebugEnabled returns false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class CustomDebug : MonoBehaviour {

	public GameObject colisionPrephab;
	float radius;
	float arcDegrees;
	Stack stack = new Stack ();
	
	public void DrawSpere(Vector3 posistion ,  float radius){


		
	}
	
	public void debugLocation (string obj , Transform t){
		
	}
	


	void  OnSceneGUI (){

	}

	public void DebugArcRange(float arcDegrees , Vector3 position ,float radius ,Vector3 objEulerAngles ){

	}

	public IEnumerator Fade(){
		// The loop runs once (i is 1, then 2), giving a single 0.3 second wait.
		for (int i = 1; i<2;i++){
			yield return new WaitForSeconds(0.3f);
		}
		// Pop expects an object on the stack. DrawRect pushes before each StartCoroutine call, so
		// pops match pushes, but within 0.3 seconds the most recently drawn quad is destroyed
		// first.
		GameObject obj = ((GameObject) stack.Pop());
		Destroy(obj);
		
	}

	private GameObject createSphere(Vector3 posistion ,  float radius){
		GameObject sphere;
		if(colisionPrephab != null)
		{
			sphere = (GameObject)Instantiate(colisionPrephab, posistion, Quaternion.identity);
			sphere.SetActive(true);
		}
		else
		{
			sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			sphere.transform.position = posistion;
			sphere.GetComponent<Renderer>().material.color = new Color(0f, 0.6f, 0f, 0.01f);
		}
		sphere.GetComponent<Collider>().enabled =false;
		sphere.transform.localScale = new Vector3(radius, radius, radius);
		return sphere;
	}

	public bool isDebugEnabled(){
		return false;
	}
	
	public void DrawRect(Rect rect){
		GameObject gOb = GameObject.CreatePrimitive(PrimitiveType.Quad);
		// Position is taken from the rectangle's minimum corner and scale from its maximum corner.
		gOb.transform.position = new Vector3(rect.xMin, rect.yMin);
		gOb.transform.localScale = new Vector3(rect.xMax, rect.yMax);
		gOb.GetComponent<Renderer>().material.color = new Color (0.3f, 0.3f, 0.3f ,0.03f);
		gOb.GetComponent<Collider>().enabled = false;
		stack.Push(gOb);
		
		StartCoroutine("Fade");
	}
}
