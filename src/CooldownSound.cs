/*
 * Plays a random cooling-down clip after a burst of shots from a closed-bolt weapon. Each frame
 * the chamber state is polled to spot a shot, and shots are counted toward a random threshold. A
 * pause longer than resetTime restarts the count. Reaching the threshold starts a coroutine that
 * waits a random delay and plays one clip, with a flag keeping clips from overlapping.
 */
using System.Collections;
using UnityEngine;
using FistVR;

public class CooldownSound : MonoBehaviour
{
    public ClosedBoltWeapon weapon; // Reference to the ClosedBoltWeapon component
    public AudioClip[] audioClips; // Audio clips to be played randomly
    private AudioSource audioSource;
    public float volume = 1.0f;

    public int minShots = 5; // Minimum number of shots before playing sound
    public int maxShots = 10; // Maximum number of shots before playing sound
    public float minDelay = 0.5f; // Minimum delay before playing sound after the shot threshold is reached
    public float maxDelay = 2.0f; // Maximum delay before playing sound after the shot threshold is reached
    public float resetTime = 1.5f; // Time to wait before resetting the shot count

    private int shotCounter = 0; // Counter to track the number of shots
    private float lastShotTime = 0f; // Time since the last shot was fired
    private bool isPlayingSound = false; // Track if a sound is currently playing
    private bool lastRoundSpent; // store if last round was spent
    private int nextShotThreshold;

    void Start()
    {
        if (weapon == null)
        {
            weapon = GetComponent<ClosedBoltWeapon>();
        }

        if (weapon == null)
        {
            Debug.LogError("CooldownSound: Weapon reference is missing. Attach this script to a ClosedBoltWeapon.");
            return;
        }

        // Get or add an AudioSource component
        audioSource = weapon.gameObject.GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = weapon.gameObject.AddComponent<AudioSource>();
        }

        audioSource.spatialBlend = 1f; // Set to 3D sound
        audioSource.playOnAwake = false; // Prevent the sound from playing automatically on scene load
        audioSource.rolloffMode = AudioRolloffMode.Logarithmic; // Set volume to reduce logarithmically with distance

        // Seeded from the current chamber so a round already spent at start is not counted as a
        // shot.
        lastRoundSpent = weapon.Chamber.IsSpent;
        SetNewShotThreshold();
    }

    private void Update()
    {
        if (weapon == null) return; // Start found no weapon and logged it
        DetectFiring();
    }

    private void DetectFiring()
    {
        // Counts only the frame on which a full chamber turns spent, so a spent casing that stays
        // chambered counts once, not every frame.
        if (weapon.Chamber.IsFull && weapon.Chamber.IsSpent && !lastRoundSpent)
        {
            OnWeaponFired();
        }

        lastRoundSpent = weapon.Chamber.IsSpent; // store for next frame
    }

    private void OnWeaponFired()
    {
        // Update the shot counter and time
        float timeSinceLastShot = Time.time - lastShotTime;

        // Check if the player has paused; reset the shot count if so
        if (timeSinceLastShot > resetTime)
        {
            // A gap longer than resetTime begins a new burst. Because lastShotTime starts at 0,
            // this includes the first shot once the game has run longer than resetTime.
            shotCounter = 0;
            SetNewShotThreshold(); // Set a new random threshold after resetting
        }

        shotCounter++;
        lastShotTime = Time.time;

        // Check if the need number of shots have been fired
        if (shotCounter >= nextShotThreshold)
        {
            // With a threshold of 7, the seventh shot in a burst starts the sound and the count
            // restarts at once, while the delay and clip run on their own.
            StartCoroutine(PlaySoundWithDelay());
            shotCounter = 0; // Reset shot counter
            SetNewShotThreshold(); // Set a new random threshold for next round
        }
    }

    private IEnumerator PlaySoundWithDelay()
    {
        // A threshold reached while a clip is pending or playing is dropped, because the counter
        // was already reset.
        if (isPlayingSound) yield break; // Prevent overlapping sounds

        isPlayingSound = true;

        // Wait for a random delay between minDelay and maxDelay
        float delay = Random.Range(minDelay, maxDelay);
        yield return new WaitForSeconds(delay);

        // Play the sound and wait for it to finish
        if (audioClips.Length > 0)
        {
            int randomIndex = Random.Range(0, audioClips.Length);
            audioSource.clip = audioClips[randomIndex];
            audioSource.PlayOneShot(audioSource.clip, volume);

            // Keeps isPlayingSound set until the chosen clip has finished.
            yield return new WaitForSeconds(audioSource.clip.length); // Wait for the sound to finish playing
        }

        isPlayingSound = false; // Reset flag after sound is done
    }

    // Method to set a new random threshold for the next shot cooldown
    private void SetNewShotThreshold()
    {
        // The integer Random.Range excludes its upper bound, so with 5 and 10 the result is 5 to
        // 10 inclusive.
        nextShotThreshold = Random.Range(minShots, maxShots + 1); // Pick a new random number between minShots and maxShots
    }
}
