/*
 * Steps through three tutorial panels. Each click hides the current panel and shows the next one a
 * second later; the last click hides the whole tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour {

    public GameObject p1;
    public GameObject p2;
    public GameObject p3;

    /// <summary>
    /// Resets to the first panel, whatever was active in the scene.
    /// </summary>
    void Start () {
        p1.gameObject.SetActive(true);
        p2.gameObject.SetActive(false);
        p3.gameObject.SetActive(false);
    }

	public void OnClickP1(){
        StartCoroutine(P1Routine());
    }

    public void OnClickP2(){
        StartCoroutine(P2Routine());
    }

    public void OnClickP3(){
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hiding before the wait leaves one second with no panel shown.
    /// </summary>
    IEnumerator P1Routine(){
        p1.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        p2.gameObject.SetActive(true);
    }

    IEnumerator P2Routine()
    {
        p2.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        p3.gameObject.SetActive(true);
    }
}
