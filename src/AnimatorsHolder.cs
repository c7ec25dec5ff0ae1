/*
 * Builds a name-keyed lookup of the animator controllers assigned in the inspector. It exposes
 * that lookup statically through the last instance whose Start has run, and returns null before
 * that.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimatorsHolder : MonoBehaviour {

    public List<RuntimeAnimatorController> animators = new List<RuntimeAnimatorController>();
    private Dictionary<string, RuntimeAnimatorController> _runtimeAnimatorControllers = new Dictionary<string, RuntimeAnimatorController>();

    private static AnimatorsHolder instance = null;

    // Use this for initialization
    void Start () {
        foreach (RuntimeAnimatorController anim in animators) {
            // Dictionary.Add throws on two controllers with the same name. That aborts Start
            // before instance is set.
            _runtimeAnimatorControllers.Add(anim.name, anim);
        }

        instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	}

    public static Dictionary<string, RuntimeAnimatorController> GetRuntimeAnimatorControllers() {
        if (instance == null)
        {
            return null;
        }

        return instance._runtimeAnimatorControllers;
    }
}
