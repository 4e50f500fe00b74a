/*
 * Flashes the part of a progress bar that just changed. Play clips the sprite through this
 * object's UIPanel to the segment between the old and new fill, tints it and starts a particle
 * effect. Update then holds and fades the panel's alpha in unscaled time, so it also runs while
 * the game is paused. A UIPanel two levels up, when present, caps that alpha.
 */
using UnityEngine;
using System.Collections;

public class UIProgressbarFeedback : MonoBehaviour{
    public UISprite sprite;

    public Color gainColor = new Color(0f, 1f, 0f);
    public Color useColor = new Color(1f, 0f, 0f);

    public float alphaDecreaseDelay = 1f;
    public float alphaDecreaseDuration = 1f;

    public float minWidth;

    private bool gain = true;

    public ParticleSystem gainEffect;
    public ParticleSystem useEffect;

    private bool increase = true, _isPlaying = false;
    private float _timeSpent;
    UIPanel _uiPanel;

    Vector4 _initial_clipping_range;
    private float _initialMinimalXPos;

    UIPanel _parentPanel;

    private int _initialSpriteDepth;

    /// <summary>
    /// Keeps the editor clip range as the full bar and computes its left edge as center x minus
    /// half the width: center 0 and width 200 give -100.
    /// </summary>
    private void Awake() {
        _uiPanel = GetComponent<UIPanel>();
        _initial_clipping_range = _uiPanel.clipRange;
        _initialSpriteDepth = sprite.depth;
        if (_uiPanel != null) {
            _uiPanel.clipRange = _initial_clipping_range;
            
            _initialMinimalXPos = _initial_clipping_range.x - (_initial_clipping_range.z / 2f);
            _uiPanel.alpha = 0f;
        } else { 
            Debug.LogError("Failed to find UIPanel Component. It must be set on the same gameobject as UIProgressbarFeedback.");
            if( sprite == null )
                Debug.LogError("Link to sprite is not set.");
        }
     
        _parentPanel = transform.parent.parent.GetComponent<UIPanel>();
    }

    void Start(){
    }

    void OnEnable() {
        Reset();
    }

    void Reset() {
        _isPlaying = false;
        _timeSpent = 0;
        _uiPanel.alpha = 0;
        sprite.depth = _initialSpriteDepth;
    }

    /// <summary>
    /// Alpha holds at 1 until _timeSpent passes alphaDecreaseDuration, then equals 1 - (_timeSpent
    /// - alphaDecreaseDelay) / alphaDecreaseDuration; with both at 1 and 1.5 s spent, that is 0.5.
    /// </summary>
    void Update(){
        if( _isPlaying && _uiPanel != null ) { 
            if( _timeSpent < alphaDecreaseDuration + alphaDecreaseDelay ) {
                _timeSpent += Time.unscaledDeltaTime;
                if ( _timeSpent > alphaDecreaseDuration )
                    _uiPanel.alpha = 1 - (_timeSpent - alphaDecreaseDelay) / alphaDecreaseDuration;
                else
                    _uiPanel.alpha = 1;

                if (_uiPanel.alpha > 0 && _parentPanel != null && _parentPanel.alpha < _uiPanel.alpha)
                    _uiPanel.alpha = _parentPanel.alpha;

                // With timeScale at zero the effect is stepped by hand through Simulate, passing
                // the total time spent.
                if (Time.timeScale == 0) {
                    if (gain) {
                        if (gainEffect)
                            gainEffect.Simulate(_timeSpent, true, false);
                    }
                    else if (useEffect)
                        useEffect.Simulate(_timeSpent, true, false);
                }

            } else {
                _uiPanel.alpha = 0f;
                _isPlaying = false;
            }
        }
    }

    /// <summary>
    /// initialAmount and delta are fractions of the full bar. With clip width 200 and left edge
    /// -100, Play(0.25, 0.5) gives clip center 0 and width 100, spanning 25% to 75%. Play(0.75,
    /// -0.25) gives centerX 125 and width 50, spanning 50% to 75%.
    /// </summary>
    public void Play(float initialAmount, float delta){
        if (sprite != null && _uiPanel != null ) {
            float width = _initial_clipping_range.z * delta;
            float centerX = (_initial_clipping_range.z * initialAmount) + width / 2;

            if (delta >= 0f){
                gain = true;
                sprite.color = gainColor;
                if(gainEffect) 
                    gainEffect.Play();
            }
            else{
                gain = false;
                sprite.color = useColor;
                width *= -1;
                if( useEffect )
                    useEffect.Play();
            }
            if( minWidth > 0f && width < minWidth )
                width = minWidth;

            _uiPanel.clipRange = new Vector4(_initialMinimalXPos + centerX, _initial_clipping_range.y, width, _initial_clipping_range.w);

            _timeSpent = 0;
            _isPlaying = true;

            StartCoroutine(refreshSprite());

        }
    }

    /// <summary>
    /// Raises the sprite depth by one after two end-of-frame waits; the depth grows with each Play
    /// until Reset restores it on enable.
    /// </summary>
    IEnumerator refreshSprite() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        sprite.depth += 1;
    }
}
