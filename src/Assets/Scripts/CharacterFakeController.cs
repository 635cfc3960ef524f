/*
 * Holds one singleton that spawns a copy of a prefab with an Animator and poses it for the
 * victory, defeat and restart screens. createFakeCharacter must run before any pose method,
 * because the animator is set only there; removeFakeCharacter clears the animator and destroys the
 * copy. A second component only logs a warning and does not replace Instance.
 */
using UnityEngine;

public class CharacterFakeController : MonoBehaviour
{
    /// <summary>
    /// Names of bool parameters on the fake character's Animator, set by rise and defeated.
    /// </summary>
    private const string RESTART_FROM_BEGINNING = "RestartFromBeginning";
    private const string RESTART_FROM_CHECKPOINT = "RestartFromCheckpoint";

    [SerializeField]
    private GameObject characterFakePrefab;

    private GameObject characterFakeInstance;

    private Animator animator;

    private static CharacterFakeController instance;

    public static CharacterFakeController Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[CharacterFakeController] CharacterFakeController has multiple instances and it should have only one.", this);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
    
    public void victoryScreenPose()
    {
        // A cross-fade of 0 seconds switches to the state at once.
        animator.CrossFade(ActionStateManager.Victory, 0f);
    }

    public void defeatedScreenPose()
    {
        animator.CrossFade(ActionStateManager.Defeat, 0f);
    }
    
    public void rise()
    {
        animator.SetBool(RESTART_FROM_CHECKPOINT, true);
    }

    public void defeated()
    {
        animator.SetBool(RESTART_FROM_BEGINNING, true);
    }

    public void createFakeCharacter()
    {
        this.characterFakeInstance = GameObject.Instantiate(characterFakePrefab) as GameObject;
        // The Animator is taken from the new copy, so calling the pose methods before this point,
        // or after removeFakeCharacter, finds no animator.
        this.animator = this.characterFakeInstance.GetComponent<Animator>();
    }

    public void removeFakeCharacter()
    {
        this.animator = null;
        Destroy(characterFakeInstance);
    }
}
