using System.Collections.Generic;
using UnityEngine;
using System.Collections;


public class ParallaxComponent : MonoBehaviour
{

    public List<GameObject> objects; 
    public List<float> speeds; 
    public float speed = 9;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame

    void Update()
    {
        // speeds needs at least as many entries as objects; each entry is units per second along
        // the object's local X.
        for (int i = 0; i < objects.Count; i++) {
           objects[i].transform.Translate(speeds[i] * Time.deltaTime, 0, 0);
        }
    }

}

public class ParallaxComponentOld : MonoBehaviour {

    public List<GameObject> objects;  		//Array dos objetos que serão movimentados
    public List<float> speeds;				//Array das velocidades de cada objeto
	private bool canMakeParallax;			//Se o parallax deve ser interrompido após um certo período
   	public bool accelerometter;				//Utilizado caso queira um efeito a mais com acelerômetro,


    public float minScroll = 0;				//Limite mínimo de scroll do background
    public float maxScroll = 0;						//Limite máximo do scroll do background.
    public List<Vector2> restricts;			//Array das restrições de scrolling de cada background
    public int multiplyFactorLeft;
    public int multiplyFactorRight;
	public Transform scrollRestriction;		//Utilizada comparando a posição do personagem no mundo
	public float speed;						//aceleração dos objetos
	public float accelerationFactor;		//aceleração do transform do personagem
	private float counter;
	// Use this for initialization
	void Start () {
		canMakeParallax = true;
		// Automatic scrolling stops 35 seconds after Start.
		StartCoroutine(stopParallax(35));

		// Replaces any restricts set in the Inspector.
		restricts = new List<Vector2>();
		// Each entry holds min and max local X. For example, speeds 0.5, factors 2 and 3, and
		// speed 4 give x - 4 to x + 6.
		for(int i = 0; i < objects.Count; i++){
			float firstVal = speeds[i] * multiplyFactorLeft * speed;									
			float secondVal = speeds[i] * multiplyFactorRight * speed;
			Vector2 restrict = new Vector2(objects[i].transform.localPosition.x - firstVal, objects[i].transform.localPosition.x + secondVal);
			restricts.Add(restrict);			
		}		
	}
	
	// Update is called once per frame
	void Update () {				
		//Versão com o acelelerômetro. muda levemente a visão do background.
		if(accelerometter){				
				// Normalized, so the x tilt lies between -1 and 1.
				Vector3 accelerometerValues = Input.acceleration.normalized;
				for(int i = 0; i < objects.Count; i++){
					objects[i].transform.Translate(accelerometerValues.x * speeds[i] * speed * Time.deltaTime, 0, 0 );
					Vector3 aux = objects[i].transform.localPosition;
					// Keeps each object within its own min and max local X.
					if(aux.x < restricts[i].x){						
						aux.x = restricts[i].x;
					}
					else if(aux.x > restricts[i].y){						
						aux.x = restricts[i].y;
					}
					objects[i].transform.localPosition = aux;
				}				
				return;
		}

		//Versão que sempre faz parallax, independente da ação do personagem
		if(canMakeParallax){				
			for(int i = 0; i < objects.Count; i++){
						objects[i].transform.Translate(speeds[i] * Time.deltaTime, 0, 0 );
												
			}
			return;
		}
	}

	private IEnumerator stopParallax(float time) {
		yield return new WaitForSeconds(time);
		canMakeParallax = false;
	}
}
