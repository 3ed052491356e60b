/*
 * Shows and hides one star icon through Animator triggers and plays its AudioSource when the star
 * appears. Awake takes the Animator and AudioSource from this same object, so ShowStar and
 * HideStar need both components there. ShowStar waits for a delay that grows with starNumber
 * before it fires Show, so several stars appear one after another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrowniePoint : MonoBehaviour
{
    private Vector2 startPos;
    public int starNumber;

    public RectTransform start;
    public RectTransform end;
    public float animationTime;
    public Animator animator;
    public AudioSource audioSource;

    private void Awake()
    {
        Debug.Log("Set pos");
        startPos = this.gameObject.GetComponent<RectTransform>().anchoredPosition;
        animator = this.gameObject.GetComponent<Animator>();
        audioSource = this.gameObject.GetComponent<AudioSource>();
    }
    void Start()
    {
        
        
    }

    public void ShowStar()
    {
        StartCoroutine(ShowingStar(animationTime));
        
    }

    public void HideStar()
    {
        
        animator.SetTrigger("Hide");
    }

    IEnumerator ShowingStar(float animationTime)
    {
        // The delay works out to 1 + animationTime*starNumber seconds. With animationTime 0.5,
        // star 0 waits 1s, star 1 waits 1.5s and star 2 waits 2s.
        yield return new WaitForSeconds((2f + animationTime*starNumber)-1);
        
        animator.SetTrigger("Show");
        audioSource.Play();
    }

    IEnumerator LerpAnchoredPos(Vector2 source, Vector2 target, float overTime, GameObject menu)
    {
        yield return new WaitForSeconds((2f + animationTime*starNumber)-1);
        

        animator.SetTrigger("Show");
        audioSource.PlayDelayed(0.5f);
    }
}
