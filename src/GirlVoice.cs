/*
 * Plays a random positive or negative clip from AudioManager on this object's AudioSource,
 * ignoring new requests until a short cooldown ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GirlVoice : MonoBehaviour
{
    private AudioSource voice;
    private bool hasTalked;
    // Start is called before the first frame update
    void Start()
    {
        voice = GetComponent<AudioSource>();
        hasTalked = false;
    }

    public void SayEeew() {
        if(!hasTalked) {
            voice.clip = AudioManager.Instance.GetSound(1);
            StartCoroutine(Cooldown(1));
        }
    }

    public void SayHi() {
        if(!hasTalked) {
            voice.clip = AudioManager.Instance.GetSound(0);
            StartCoroutine(Cooldown(1.2f));
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the lock lasts 1 or 1.2 game seconds and does not run
    /// out while timeScale is 0.
    /// </summary>
    IEnumerator Cooldown(float time) {
        hasTalked = true;
        voice.Play();
        yield return new WaitForSeconds(time);
        hasTalked = false;
    }
}
