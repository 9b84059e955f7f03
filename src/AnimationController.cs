using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AnimationController class. This class is used to manage all of an characters' animations.
/// It interfaces with Unity's built in animation class and requires the
/// associated gameObject to have one attached
/// </summary>
[AddComponentMenu("Character/Animation Controller")]
public class AnimationController : MonoBehaviour {
    #region Declarations
    /// <summary>
    /// Drives the periodic weakening and restoring of the current emotion's weight: NONE waits,
    /// LOWER fades down to minEmotionWeight, RAISE fades back up to 1.
    /// </summary>
    private enum EmotionState {
        NONE, // In this state we do not do anything
        LOWER, // In this state we lower the emotion intensity gradually
        RAISE // In this state we raise the emotion intensity gradually
    }
    
    /// <summary>
    /// Applied to the whole Animation component in Awake, so a clip that finishes holds its last
    /// pose unless it is played with looping.
    /// </summary>
    private static WrapMode defaultWrapMode = WrapMode.ClampForever;
    
    // Facial animation related params
    
    const float dialogToTime = 0.1f; // Time to wait between articulation
    /// <summary>
    /// Cross-fade time used for every mouth shape except M_P, which uses 0.095 seconds.
    /// </summary>
    const float articulationTime = 0.19f; // Time between articulations
    /// <summary>
    /// At least this long must pass between two dialog characters. The real rate is further limited
    /// by the frame rate, since at most one character is taken per Update.
    /// </summary>
    const float timeBetweenLetters = 0.05f; // The prosody of the articulation
    
    const float timeToChangeEmotion = 0.5f; // Time to blend between emotions
    
    const float blinkTime = 0.04f; // How long a blink lasts
    const float minTimeBetweenBlink = 3.0f; // Minimum time between blinks
    const float maxTimeBetweenBlink = 5.0f; // Maximum time between blinks
    const float likelihoodForDoubleBlink = 0.2f; // The likelyhood of adding a second blink
    
    const float timeToLower = 2.0f; // Time to lower emotion level
    const float timeToRaise = 0.45f; // Time to raise emotion level
    
    /// <summary>
    /// This is the floor that LOWER clamps to. RAISE always climbs back to 1 before the state
    /// returns to NONE.
    /// </summary>
    const float minEmotionWeight = 0.45f; // The minimum emotion weight we allow
    
    /// <summary>
    /// RAISE draws the next interval from 1.0 up to the maximum, so this minimum is not applied
    /// there.
    /// </summary>
    const float minEmotionVariationInterval = 2.0f; // The minimum time between emotion level changes
    const float maxEmotionVariationInterval = 6.0f; // The maximum time between emotion level changes
    
    private string dialog = "";
    private Transform headRoot; // Root node of the facial animations
    private AnimationState ani_BlankFace; // The default blank state for facial animations
    private AnimationState currentEmotion; // Pointer to the current emotion
    [NonSerialized]
    public bool hasFacialAnimations; // Does this character have facial animations?
    private float timeForNextBlink = 0.0f; // When is the subject allowed to blink again?
    private float timeForUnblink = 0.0f; // When should the eyelids be moved back?
    private bool mayDoubleBlink = true; // Should we prepare a double blink?

    /// <summary>
    /// Maps a clip name to its AUXAnimationState. Entries are copied into the Animation component
    /// only when first played, and may be removed from it again by CleanUpAnimationArray.
    /// </summary>
    private Hashtable animations; // A hashtable containing all animation states (shared)
    /// <summary>
    /// Holds instance IDs, not names, so the Update check compares them with
    /// state.clip.GetInstanceID().
    /// </summary>
    private ArrayList facialAnimationIDs; // All clips that are facial in nature is stored here
    /// <summary>
    /// Indexed by layer. It records the clip instance ID most recently started on each layer. A
    /// state.layer of 6 or more makes the index go out of range.
    /// </summary>
    private int[] playing; // An array of integers with references to which clip is where
    private float timeSinceLastLetter; // Clock used for articulation
    private bool unBlink = false; // Should we unblink the eyelids (move them back)
    private float nextEmotionVariation; // The time it should wait for the next emotion variation
    private float lastVariation; // Time since last variation of the weight parameter
    private bool applyVariation = false; // Have we started applying variation of the current emotion??
    private EmotionState emotionState; // The emotion state we are in
    #endregion
    
    /// <summary>
    /// Must run after the facial clips have been added with AddFacialClip. Play pulls them out of
    /// the table, and ProcessFacialAnimation reads currentEmotion.weight, so currentEmotion must
    /// not be null.
    /// </summary>
    public void Init() {
        if(hasFacialAnimations) {
            Play("BlankFace"); // Add the additional layer for the base facial animation
            Play("BlankEmotion"); // Then add and fade in the rest of the animation
            currentEmotion = animation["BlankEmotion"]; // Store a reference to current emotion
        }
    }
  
    /// <summary>
    /// Allocates the storage that AddClip, AddFacialClip and Play depend on. Clips must not be
    /// added before Awake runs, or the table is still null.
    /// </summary>
    private void Awake() {
        animations = new Hashtable();
        playing = new int[6]; // Can hold six active animations at the same time
        facialAnimationIDs = new ArrayList();
        animation.Stop(); // Stop any animation
        animation.wrapMode = defaultWrapMode; // Set default wrapmode
    }
  
    private void Update() {
        if(MissionManager.gameMode == GameMode.CUTSCENE ||
           MissionManager.gameMode == GameMode.EDITMODE) {
            if(hasFacialAnimations) { // If this animation controller has facial animations
                // Facial clips are pinned to their end so that ClampForever holds the final pose.
                // This way a blend is never replayed from the start.
                foreach(AnimationState state in animation) {
                    // This is how we check if the clip asked for is a facial clip
                    if(facialAnimationIDs.Contains(state.clip.GetInstanceID()))
                        state.normalizedTime = 1.0f; // So that we don't restart the facial animation in single play mode
                }
                ProcessFacialAnimation(); // Perform necessary actions
            }
        }
    }
  
    /// <summary>
    /// Example: "Hello" gives 0.1 * 5 = 0.5 seconds. This is an estimate and does not depend on the
    /// frame rate.
    /// </summary>
    public float GetSpeakLength() {
        return dialogToTime * dialog.Length;
    }
    /// <summary>
    /// Have the character speak a given string
    /// This is a non-blocking call, the string will be processed in Update()
    /// </summary>
    /// <returns>Returns immediatly</returns>
    /// <param name="newDialog">Dialog to be spoken</param>
    public void Speak(string newDialog) {
        // The trailing space guarantees the last spoken sound is a " ", which blends the mouth
        // back to BlankMouth.
        dialog = newDialog + " "; // We add a space at the end as a delimiter string
    }
  
    /// <summary>
    /// This returns the mixing animation this class was initialized with
    /// </summary>
    /// <returns>Returns a mixing animation</returns>
    public AnimationState GetState(string animationName) {
        if(animation[animationName] == null) {
            Debug.LogWarning("Animation " + animationName + " not found");
        }
        return animation[animationName];
    }
  
    /// <summary>
    /// Plays the current animation from start to finish
    /// </summary>
    public void Play() {
        animation.Play();
    }
    /// <summary>
    /// Plays the given animation from start to finish, only removing other animations on the same layer
    /// </summary>
    /// <param name="animationName">Name of the animation to play.</param>
    public void Play(string animationName) {
        Play(animationName, PlayMode.StopSameLayer, false);
    }
    /// <summary>
    /// Plays the given animation, only removing other animations on the same layer
    /// </summary>
    /// <param name="animationName">Name of the animation to play.</param>
    /// <param name="loopAnimation">If set to <c>true</c> loop animation.</param>
    public void Play(string animationName, bool loopAnimation) {
        Play(animationName, PlayMode.StopSameLayer, loopAnimation);
    }
    /// <summary>
    /// Plays the given animation, removing all other animations playing
    /// </summary>
    /// <param name="animationName">Name of the animation to play.</param>
    public void PlayOnly(string animationName) {
        Play(animationName, PlayMode.StopAll, false);
    }
    /// <summary>
    /// Plays the given animation, removing all other animations playing
    /// </summary>
    /// <param name="animationName">Name of the animation to play.</param>
    /// <param name="loopAnimation">If set to <c>true</c> loop animation.</param>
    public void PlayOnly(string animationName, bool loopAnimation) {
        Play(animationName, PlayMode.StopAll, loopAnimation);
    }
    /// <summary>
    /// Plays the given animation, removing all other animations playing
    /// </summary>
    /// <param name="animationName">Name of the animation to play.</param>
    /// <param name="animationMode">The way animations should affect eachother</param>
    /// <param name="loopAnimation">If set to <c>true</c> the animation will be looped.</param>
    private void Play(string animationName, PlayMode animationMode, bool loopAnimation) {
        // This is the Unity object bool check, so it is false when no Animation component is
        // attached.
        if(animation) {
            // Must come before the lookup, because a clip that exists only in the table is not yet
            // known to the component.
            InsertAnimationFromTable(animationName);
            AnimationState state = animation[animationName];
            if(state == null) {
                Debug.LogError(string.Format("GameObject {0} does not contain an animation named {1}", gameObject.name, animationName), this);
            }
            else {
                // GetClip logs an error and returns null for a name that is in the component but
                // not in the table.
                animation.clip = GetClip(animationName);
                if(loopAnimation)
                    state.wrapMode = WrapMode.Loop;
                // Rewinding forces the clip to restart from the beginning, even if it was already
                // playing.
                animation.Rewind(animationName);
                animation.Play(animationName, animationMode);  
                // IsPlaying only reports the clip most recently started on its layer, as recorded
                // here.
                playing[state.layer] = state.clip.GetInstanceID(); // Set the clip as running
            }
        }
        else {
            Debug.LogError(string.Format("GameObject {0} does not have an animation attached", gameObject.name), this);
        }
    }
    /// <summary>
    /// Blend the specified current animation into another over a given fading time
    /// </summary>
    /// <param name="animationName">Name of the animation to blend to.</param>
    /// <param name="fadingTime">How long it should take to blend.</param>
    public void Blend(string animationName, float fadingTime) {
        Blend(animationName, fadingTime, false);
    }
    /// <summary>
    /// Blend the specified current animation into another over a given fading time
    /// </summary>
    /// <param name="animationName">Name of the animation to blend to.</param>
    /// <param name="fadingTime">How long it should take to blend.</param>
    public void Blend(string animationName, float fadingTime, bool loopAnimation) {
        if(animation) {
            InsertAnimationFromTable(animationName);
            AnimationState state = animation[animationName];
            if(state == null) {
                Debug.LogError(string.Format("GameObject {0} does not contain an animation named {1}", gameObject.name, animationName), this);
            }
            else {
                animation.clip = GetClip(animationName);
                if(loopAnimation)
                    state.wrapMode = WrapMode.Loop;
                // Unlike Play, an already playing clip is not rewound, so the cross-fade continues
                // smoothly from its current time.
                if(!state.enabled) // This shuts up the 'rewinding animation that is not playing' warning
                    animation.Rewind(animationName);
                animation.CrossFade(animationName, fadingTime);  
                playing[state.layer] = state.clip.GetInstanceID(); // Set the clip as running
            }
        }
        else {
            Debug.LogWarning(string.Format("GameObject {0} does not have an animation named {1} attached", gameObject.name, animationName), this);
        }
    }
    /// <summary>
    /// Stops all playing animations
    /// </summary>
    public void Stop() {
        if(animation) {
            animation.Stop();
        }
        else {
            Debug.LogWarning(string.Format("GameObject {0} does not have an animation component attached", gameObject.name), this);
        }
    }
    /// <summary>
    /// Stops all animations playing
    /// </summary>
    public void StopAll() {
        if(animation) {
            foreach(AnimationState state in animation) {
            animation.Stop(state.clip.name);
            }
        }
        else {
            Debug.LogWarning(string.Format("GameObject {0} does not have an animation component attached", gameObject.name), this);
        }
    }
    /// <summary>
    /// Are the given animation playing?
    /// </summary>
    /// <returns>If the animation is playing</returns>
    /// <param name="animationName">The name of the animation to query</param>
    public bool IsPlaying(string animationName) {
        AnimationState state = animation[animationName];
        // Requires a state to be enabled and also to be the latest clip started on its layer. A
        // clip that is still fading out after being replaced counts as not playing.
        return state != null && playing[state.layer] == state.clip.GetInstanceID() && state.enabled;
    }
    #region Helper methods
    /// <summary>
    /// This method looks for aux animations to insert
    /// </summary>
    /// <param name="animationName">Animation name.</param>
    private void InsertAnimationFromTable(string animationName) {
        // Does nothing if the name is already in the component, so settings changed on a live
        // state are not reset from the table.
        if(animation[animationName] == null) {
            if(animations.ContainsKey(animationName)) {
                // Frees disabled clips before adding a new one once 32 clips are loaded.
                if(animation.GetClipCount() >= 32) // Protect against overflow
                    CleanUpAnimationArray();
                // Fetch animation values from hashtable
                AUXAnimationState auxState = animations[animationName] as AUXAnimationState;
                animation.AddClip(auxState.clip, auxState.clip.name);
                AnimationState state = animation[auxState.clip.name];
                state.layer = auxState.layer;
                state.weight = auxState.weight;
                state.speed = auxState.speed;
                // The stored layer, weight, time and modes are copied to the newly created state
                // on every re-insert. A clip that was removed therefore comes back with its table
                // defaults.
                state.normalizedTime = auxState.normalizedTime;
                state.blendMode = auxState.blendMode;
                state.wrapMode = auxState.wrapMode;
                if(auxState.mixingTransform != null)  
                    state.AddMixingTransform(auxState.mixingTransform);
            }
            else {
                Debug.LogError(string.Format("GameObject {0} does not contain a animation named {1}", gameObject.name, animationName), this);
            }
        }
    }
    /// <summary>
    /// Processes the facial animation.
    /// This should handle ALL necessary facial and emotion based animations
    /// </summary>
    private void ProcessFacialAnimation() {
        int articulationLength = 1;
        // dialog starts empty. After Speak it is consumed one sound per call, at most once every
        // timeBetweenLetters seconds.
        if(dialog != "" && Time.time - timeSinceLastLetter > timeBetweenLetters) {
            string sound = dialog[0].ToString();
            // Check if the sound is a special sound
            if(sound == "&") {
                // Sound is a danish special sound æ, ø or å
                // Check next char and add the extra letters
                if(dialog.Substring(1, 1).ToLower() == "a") { // Double char letter
                    articulationLength = 7; // & + aelig; is 7 characters long
                    // With dialog "&aelig; " the first 7 characters, "&aelig;", are taken as one
                    // sound. "&aring;" is also 7 characters long but does not start with "a" or
                    // "o".
                    sound = dialog.Substring(0, articulationLength).ToString();
                } else if(dialog.Substring(1, 1).ToLower() == "o") { // Single char letter
                    articulationLength = 8; // & + oslash; is 8 characters long
                    sound = dialog.Substring(0, articulationLength).ToString();
                }
            }
            SpeakSound(sound); // Perform articulation
            // Remove the handled string
            dialog = dialog.Remove(0, articulationLength);
            timeSinceLastLetter = Time.time; // Reset clock
        }
    
        // At most one double blink in a row: mayDoubleBlink is cleared after a quick follow-up and
        // set again after a normal wait.
        if(Time.time > timeForNextBlink) {
            // 20% chance of peforming a double blink
            if(UnityEngine.Random.value < likelihoodForDoubleBlink && mayDoubleBlink) {
                timeForNextBlink = Time.time + 0.19999999f;
                mayDoubleBlink = false;
            }
            else {
                // Blink and wait a random amout of time before blinking again
                timeForNextBlink = Time.time +
                UnityEngine.Random.Range(minTimeBetweenBlink, maxTimeBetweenBlink);
                mayDoubleBlink = true;
            }
            // The eyes reopen 0.12 seconds after the blink starts. A follow-up double blink begins
            // about 0.2 seconds after the first.
            timeForUnblink = Time.time + 0.12f;
            Blend("Blink", 0.08f); // Fixed parameters for blinking (it's quick - don't change it)
            unBlink = true;
        }
        else if(unBlink && Time.time > timeForUnblink) {
            Blend("BlankEyes", blinkTime); // Fixed parameters for blinking (it's quick - don't change it)
            unBlink = false;
        }
        // Apply emotion variation once the emotion is fully blended in
        if(currentEmotion.weight == 1.0f)
            applyVariation = true; // Flag that we have started applying variation
        if(applyVariation) {
            if(emotionState == EmotionState.NONE && Time.time - lastVariation > nextEmotionVariation) {
                // It's time for an emotion variation!
                emotionState = EmotionState.LOWER; // We start on the lowering
            }
            // The lower and raise weight stuf is pretty straight forward really...
            
            switch(emotionState) {
                case EmotionState.NONE:
                    // Do nothing
                break;
                case EmotionState.LOWER:
                    // We lower the intensity of the emotion slightly
                    currentEmotion.weight -= (1.0f - minEmotionWeight)/timeToLower * Time.deltaTime;
                    // Keeps resetting the clock while the weight is moving, so the waiting
                    // interval counts from the end of the RAISE phase.
                    lastVariation = Time.time; // reset the time since last variation            
                    if(currentEmotion.weight < minEmotionWeight) {
                        // If minimumWeight is reached switch from lowering to raising
                        currentEmotion.weight = minEmotionWeight;
                        emotionState = EmotionState.RAISE; // Start raising intensity
                    }
                break;
                case EmotionState.RAISE:
                    // We raise the intensity of the emotion slightly                              
                    currentEmotion.weight += (1.0f - minEmotionWeight)/timeToRaise * Time.deltaTime;
                    lastVariation = Time.time; // reset the time since last variation
                    if(currentEmotion.weight > 1) {
                        // Once the emotion has been fully brought back
                        currentEmotion.weight = 1;                    
                        nextEmotionVariation = UnityEngine.Random.Range(minEmotionVariationInterval,
                                                                      maxEmotionVariationInterval);
                        // Return back to doing nothing
                        emotionState = EmotionState.NONE;
                    }
                break;
                default:
                    Debug.LogError("Unknown emotion state: " + emotionState);
                break;
            }
        }
    }
    /// <summary>
    /// Speaks a specific sound (character).
    /// </summary>
    /// <param name="sound">Sound or letter to be spoken</param>
    private void SpeakSound(string sound) {
        // Get rid of potential uppercase letters :)
        sound = sound.ToLower();
        // Letters with no mouth shape leave the current shape as it is.
        switch(sound) {
            case " ":
                Blend("BlankMouth", articulationTime);
                break;
            case "a":
            case "&aelig;":
                Blend("A", articulationTime);
                break;
            case "e":
            case "i":
                Blend("E_I", articulationTime);
                break;
            case "o":
            case "&oslash;":
            case "&aring;":
                Blend("O", articulationTime);
                break;
            case "f":
                Blend("F", articulationTime);
                break;
            case "b":
            case "p":
            case "m":
                Blend("M_P", 0.095f);
                break;
            default:
            break;
        }
    }
    /// <summary>
    /// Plays the given emotion as a facial animation.
    /// </summary>
    /// <param name="emotion">The facial emotion wished to portrait</param>
    public void PlayEmotion(string emotion) {
        if(hasFacialAnimations) {
            // Make sure to lowercase
            emotion = emotion.ToLower();
            // An unknown emotion only logs an error. Variation is still switched off, and
            // currentEmotion keeps its old clip.
            switch(emotion) {
                // Setting the weight to 0 makes the emotion invisible
                case "":
                case "neutral":
                    Blend("BlankEmotion", timeToChangeEmotion);
                    currentEmotion = animation["BlankEmotion"];
                    break;
                case "angry":
                case "mad":
                    Blend("Anger", timeToChangeEmotion);
                    currentEmotion = animation["Anger"];
                    break;
                case "sad":
                    Blend("Sadness", timeToChangeEmotion);
                    currentEmotion = animation["Sadness"];
                    break;
                case "joy":
                case "happy":
                    Blend("Joy", timeToChangeEmotion);
                    currentEmotion = animation["Joy"];
                    break;
                case "worry":
                case "fear":
                    Blend("Worry", timeToChangeEmotion);
                    currentEmotion = animation["Worry"];
                    break;
                case "disgusted":
                    Blend("Disgust", timeToChangeEmotion);
                    currentEmotion = animation["Disgust"];
                    break;
                case "surprised":
                    Blend("Surprise", timeToChangeEmotion);
                    currentEmotion = animation["Surprise"];
                    break;
                default:
                    Debug.LogError("Unknown emotion in dialog: '" + emotion + "'");
                break;            
            }
            // Variation stays off until the new emotion's weight reaches exactly 1.
            applyVariation = false;
        }
        else {
            Debug.LogError("Character does not have the nessesary facial animations");
        }
    }
    /// <summary>
    /// Determines if the animation controller contains a given clip.
    /// </summary>
    /// <returns>If the controller contains the clip.</returns>
    public bool HasAnimation(string clipName) {
        // The Hashtable indexer returns null for a missing key, so this returns false instead of
        // throwing.
        AUXAnimationState state = animations[clipName] as AUXAnimationState;
        if(state != null) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Gets a the clip from an animation controller
    /// </summary>
    /// <param name="clipName">Name of the clip to retrieve</param>
    /// <returns>Animation clip matching the name - null otherwise</returns>
    public AnimationClip GetClip(string clipName) {
        AUXAnimationState state = animations[clipName] as AUXAnimationState;
        if(state != null) {
            return state.clip;
        }
        Debug.LogError(string.Format("GameObject {0} does not contain a clip name {1}", gameObject.name, clipName), gameObject);
        return null;
    }
    /// <summary>
    /// Adds a facial clip that should always be in every animation controller
    /// </summary>
    /// <param name="state">Adds an animation state to the facial storage.</param>
    public void AddFacialClip(AUXAnimationState state) {
        facialAnimationIDs.Add(state.clip.GetInstanceID());
        // Hashtable.Add throws on a duplicate key, so each clip name can be added only once,
        // through either AddFacialClip or AddClip.
        animations.Add(state.clip.name, state);
    }
    /// <summary>
    /// Adds an animation clip to the animation storage Hashtable
    /// </summary>
    /// <param name="state">Adds an animation state to the storage.</param>
    public void AddClip(AUXAnimationState state) {
        animations.Add(state.clip.name, state);
    }
    /// <summary>
    /// This is where the magic happens, removes unused animation states until we have enough space for more
    /// </summary>
    private void CleanUpAnimationArray() {
        ArrayList unusedStates = new ArrayList();
        // Keeps the first state in enumeration order, even if it is disabled. Removals are
        // collected first, because the component cannot be changed while it is being enumerated.
        bool isFirst = true; // Do not remove the first - to allow for facial animations
        foreach(AnimationState state in animation) {
            if(!state.enabled && !isFirst) { // not playing or not needed
                unusedStates.Add(state);
            }
            isFirst = false;
        }
        foreach(AnimationState state in unusedStates) {
            // RemoveClip only unloads the clip from the component. It stays in the table and is
            // added back the next time it is played.
            animation.RemoveClip(state.clip);
        }
    }
    #endregion
    #region Debugging methods
    /// <summary>
    /// Simple context menu call to start the default animation.
    /// </summary>
    [ContextMenu("PlayDefaultAnimation")]
    private void PlayDefaultAnimation() {
        // Feed animation controller with an animation
        Play(animation.clip.name, true);
    }
    /// <summary>
    /// Simple context menu call to start the default animation.
    /// </summary>
    [ContextMenu("BlendDefaultAnimation")]
    private void BlendDefaultAnimation() {
        // Feed animation controller with an animation
        Blend(animation.clip.name, 5.0f, true);
    }
    /// <summary>
    /// Simple context menu call to fire debug on animations.
    /// </summary>
    [ContextMenu("DebugRunningAnimations")]
    private void DebugRunningAnimation() {
        string animationDebug = "Animations playing \n";
        foreach(AnimationState state in animation) {
            if(state.enabled)
                animationDebug += string.Format("{0}:\t\t [{5}] wrapMode is {1}, layer is {2}, blendMode is {3}, weight is {4}, normalizedTime is {6}, , speed is {7}\n", state.name, state.wrapMode, state.layer, state.blendMode, state.weight, !state.enabled ? "Stopped" : "Running", state.normalizedTime, state.speed);
        }
        Debug.Log(animationDebug);
    }
    /// <summary>
    /// Writes that animations are running to the debug window.
    /// </summary>
    [ContextMenu("FullAnimationDebug")]
    private void FullAnimationDebug() {
        string animationDebug = "Animations in animation array \n";
        foreach(AnimationState state in animation) {
            animationDebug += string.Format("{0}:\t\t [{5}] wrapMode is {1}, layer is {2}, blendMode is {3}, weight is {4}, normalizedTime is {6}, , speed is {7}\n", state.name, state.wrapMode, state.layer, state.blendMode, state.weight, !state.enabled ? "Stopped" : "Running", state.normalizedTime, state.speed);
        }
        Debug.Log(animationDebug);
        animationDebug = "Animations in animation table \n";
        foreach(DictionaryEntry arrayElement in animations) {
            AUXAnimationState state = arrayElement.Value as AUXAnimationState;
            animationDebug += arrayElement.Key as string;
            animationDebug += ":\t\t wrapMode is " + state.wrapMode;
            animationDebug += ", layer is " + state.layer;
            animationDebug += ", blendMode is " + state.blendMode;
            animationDebug += ", weight is " + state.weight;
            animationDebug += ", clip is " + state.clip.name;
            animationDebug += "\n";
        }
        Debug.Log(animationDebug);
    }
    #endregion
    /// <summary>
    /// Returns the length of the clip most recently started through Play or Blend.
    /// </summary>
    public float currentLength {
        get {
            return animation.clip.length;
        }
    }
}

/// <summary>
///  Auxillary animation state
/// This class is used to store and transport information
/// </summary>
public class AUXAnimationState {
    /// <summary>
    /// The layer to play the animation on
    /// </summary>
    public int layer;
    public float normalizedTime; // The current time of the animation (normalized)
    public float speed; // The speed at which to run the animation
    /// <summary>
    /// The weight of the animation (how much it should be standing out in a mix)
    /// </summary>
    public float weight;
    public AnimationClip clip; // The animation clip that should be played
    public AnimationBlendMode blendMode; // Additive or blended
    public WrapMode wrapMode; // How to warp the animation upon completion
    public Transform mixingTransform;
    /// <summary>
    /// Creates a new animation state.
    /// This state is used by the animation controller
    /// The values in this state is always preferred to the defaults set in the AnimationController
    /// </summary>
    /// <param name="weight">Weight of the animation when mixing in</param>
    /// <param name="wrapMode">Wrap mode to be used if animation is played</param>
    /// <param name="speed">Speed of the animation</param>
    /// <param name="normalizedTime">The current relative time of the animation</param>
    /// <param name="layer">Layer to play the animation on (higher is more prioritized) </param>
    /// <param name="clip">The animation clip to be played </param>
    /// <param name="blendMode">How to blend</param>
    public AUXAnimationState(float weight, WrapMode wrapMode, float speed,
                            float normalizedTime, int layer, AnimationClip clip, AnimationBlendMode blendMode) {
        this.weight = weight;
        this.wrapMode = wrapMode;
        this.speed = speed;
        this.normalizedTime = normalizedTime;
        this.layer = layer;
        this.clip = clip;
        this.blendMode = blendMode;
        this.mixingTransform = null;
    }
  
    public AUXAnimationState(float weight, WrapMode wrapMode, float speed,
                            float normalizedTime, int layer, AnimationClip clip, AnimationBlendMode blendMode, Transform mixingTransform) {
        this.weight = weight;
        this.wrapMode = wrapMode;
        this.speed = speed;
        this.normalizedTime = normalizedTime;
        this.layer = layer;
        this.clip = clip;
        this.blendMode = blendMode;
        this.mixingTransform = mixingTransform;
    }
}
