using System.Collections.Generic;
using UnityEngine;
using TMPro;
using com.dravevik.general.utils;

namespace com.dravevik.general.text
{
    /// <summary>
    /// Reveals text one character at a time, each fading in after its own start time, optionally in
    /// shuffled order.
    /// </summary>
    public class TextMeshProTyper
    {
        #region Public Properties
        public float revealRate = 15;
        public float alphaRate = 5;
        public bool isComplete { get { return _isComplete; } }
        // Here in order to get exclamations and eyebrow raises to happen at the correct time
        public bool startedNewCharacterThisFrame { get { return _startedNewCharacterThisFrame; } }
        #endregion

        #region Private Members
        bool _isRandomOrder = false;
        float[] _alphas;
        List<int> _charMap;
        TimeRevealSpeed[] _revealSpeedMap;
        float[] _startTimeMap;
        int _currentCharacter;
        int _characterCount;
        int _textCount;
        bool _isComplete;
        bool _startedNewCharacterThisFrame;
        #endregion

        public TextMeshProTyper(bool randomOrder = false)
        {
            _isRandomOrder = randomOrder;
        }

        /// <summary>
        /// Works out each character's real start time from the speed map. Reset must be called
        /// first so the character count is set.
        /// </summary>
        public void SetRevealSpeedMap(TimeRevealSpeed[] revealSpeedMap)
        {
            // Loop variables
            int i, j;

            // Set the revealSpeedMap
            _revealSpeedMap = revealSpeedMap;

            // Handle the special start time map
            _startTimeMap = new float[_characterCount];
            // If there are no speed changes, the character start times are the same
            if (_revealSpeedMap == null || _revealSpeedMap.Length == 0)
            {
                for (i = 0; i < _characterCount; i++)
                {
                    // At a constant speed, character i starts at i / revealRate; at 15 per second,
                    // character 3 starts at 0.2 s.
                    _startTimeMap[i] = ((float)i) / revealRate;
                }
            }
            else
            {
                // Custom reveal speed logic, just iterate through the transformed time, so it's easier to code with less room for error
                float timeStep = 1 / 6000f; // Smaller steps are more precise, larger steps are faster.
                float originalTime = 0;
                for (i = 0; i < _characterCount; i++)
                {
                    // How long should the previous character have taken?
                    float previousTime = ((float)i) / revealRate;
                    // How long did it really take?
                    float transTime = TransformTime(originalTime);
                    // Also exits if the timer goes over 30 seconds, to handle weird bugs
                    for (; transTime < previousTime && originalTime < 30; originalTime += timeStep, transTime = TransformTime(originalTime))
                    {
                        
                    }

                    // originalTime carries over between characters, so the search never goes
                    // backwards.
                    _startTimeMap[i] = originalTime;
                }
            }
        }

        /// <summary>
        /// Must be called before Update. count is the number of slots and can be bigger than the
        /// text. The speed map is cleared to null each time.
        /// </summary>
        public void Reset(TMP_Text text, int count)
        {
            // Loop variables
            int i;

            _characterCount = count;
            _textCount = _characterCount;
            _alphas = new float[_characterCount];
            _charMap = new List<int>(_characterCount);

            for (i = 0; i < _characterCount; i++)
            {
                _alphas[i] = 0;
                _charMap.Add(i);
            }

            if (_isRandomOrder)
            {
                // Shuffle the charMap
                List<int> tempCharMap = new List<int>(_characterCount);
                for (i = 0; i < _characterCount; i++)
                {
                    // Picks without replacement, so the result is a permutation of 0 to count-1.
                    int index = Random.Range(0, _charMap.Count);
                    tempCharMap.Add(_charMap[index]);
                    _charMap.RemoveAt(index);
                }
                _charMap = tempCharMap;
            }

            _currentCharacter = 0;
            _isComplete = false;
            if (text != null)
            {
                // The whole text is hidden until the reveal finishes; per-character alpha does the
                // fading.
                text.alpha = 0;
                // Spaces are left out, so _textCount is roughly the number of visible characters
                // and limits the new-character flag.
                _textCount = text.text.Replace(" ", "").Length;
            }
            SetRevealSpeedMap(null);
        }

        public void Update(float time, TMP_Text text)
        {
            if(text == null || text.IsDestroyed())
            {
                return;
            }

            // Loop variables
            int i;
            // Figure out which character we're on
            int newCharIndex = Mathf.FloorToInt(TransformTime(time) * revealRate);
            if (newCharIndex > _characterCount)
            {
                newCharIndex = _characterCount;
            }
            _startedNewCharacterThisFrame = (newCharIndex != _currentCharacter) && newCharIndex < _textCount;
            _currentCharacter = newCharIndex;

            // Forces the flag on the first frame even though the index has not changed.
            if (time == 0)
            {
                _startedNewCharacterThisFrame = true;
            }

            // Calculate the alpha for each character. The alpha is ordered by the order of the original text.
            bool hasMoreToAnimate = false;
            for (i = 0; i < _characterCount; i++)
            {
                // Pick the start from the shuffled list
                if (i >= _charMap.Count)
                {
                    continue;
                }
                int characterIndex = _charMap[i];
                if (characterIndex >= _alphas.Length)
                {
                    continue;
                }
                // We're doing increasingly subtle alphas to avoid flickering text. As the alpha rate increases it becomes less visible.
                if (i <= _currentCharacter)
                {
                    float startTime = _startTimeMap[i];
                    // A character reaches full alpha alphaRate/60 seconds after it starts; with 5
                    // that is about 0.083 s.
                    float alpha = (time - startTime) / (alphaRate / 60);
                    if (alpha > 1)
                    {
                        alpha = 1;
                    }
                    if (_alphas[characterIndex] != alpha)
                    {
                        hasMoreToAnimate = true;
                    }
                    _alphas[characterIndex] = alpha;
                }
                else
                {
                    _alphas[characterIndex] = 0;
                }
            }
            TextMeshProUtils.SetCharacterAlphas(text, _alphas);

            // Completion waits until the last slot is reached and no alpha changed this frame,
            // then sets the text to full opacity.
            if (!_isComplete && _currentCharacter >= _characterCount - 1 && !hasMoreToAnimate)
            {
                text.alpha = 1;
                _isComplete = true;
            }
        }

        /// <summary>
        /// Converts real time to reveal time piecewise. Speed is 1 before the first entry, and
        /// entries are expected in ascending time order. With {1s,0.5} at 3s the result is 1 +
        /// 0.5*2 = 2.
        /// </summary>
        private float TransformTime(float inputTime)
        {
            if (_revealSpeedMap == null || _revealSpeedMap.Length == 0)
            {
                return inputTime;
            }
            else
            {
                float assumedSpeed = 1f;
                float newTime = 0;
                float readTime = 0;
                for (int i = 0; i < _revealSpeedMap.Length; i++)
                {
                    var revealSpeed = _revealSpeedMap[i];
                    if (inputTime > revealSpeed.time)
                    {
                        newTime += assumedSpeed * (revealSpeed.time - readTime);
                        readTime = revealSpeed.time;
                        assumedSpeed = revealSpeed.speed;
                    }
                }
                newTime += assumedSpeed * (inputTime - readTime);
                return newTime;
            }
        }
    }
}
