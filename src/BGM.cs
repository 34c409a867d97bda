/*
 * Keeps one music object alive across scene loads and destroys any later duplicate.
 */
using UnityEngine;


public class BGM : MonoBehaviour {
    // Use this for initialization
    void Awake() {
        DontDestroyOnLoad(this);
        if (FindObjectsOfType<BGM>().Length > 1) {
            Destroy(gameObject);
        }
    }

}
