/*
 * Loads the GameAR scene whenever its animator state is entered.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGame : StateMachineBehaviour
{
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        SceneManager.LoadScene("GameAR");
    }

    
}
