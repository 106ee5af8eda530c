// Stand-in for UnityEngine.UI: the slider, whose value change calls its listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        float sliderValue;
        public List<Action<float>> onValueChanged = new List<Action<float>>();

        public float value
        {
            get { return sliderValue; }
            set { Set(value); }
        }

        protected void Set(float input, bool sendCallback = true)
        {
            // Always clamped to 0..1, where Unity's Slider clamps to its minValue and maxValue.
            sliderValue = Mathf.Clamp(input, 0, 1);
            if (sendCallback)
            {
                foreach (Action<float> listener in onValueChanged)
                {
                    listener(sliderValue);
                }
            }
        }
    }
}
