/*
 * Plays the idleLeft animation state each time the object is enabled.
 */
using UnityEngine;

public class TitleRightSideBehaviour : MonoBehaviour 
{
  void OnEnable() {
    Animator animator = GetComponent<Animator>();
    animator.Play("idleLeft");
  }
}
