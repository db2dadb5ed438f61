/*
 * On start, loads the mainTitle scene unless the static notStart flag was set to true first.
 */
using UnityEngine;
public class startScene : MonoBehaviour {

    public static bool notStart = false;

    // Use this for initialization
    void Start()
    {
        if(notStart == false)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("mainTitle");
        }
    }
}
