// Stand-in for the engine's plain components and assets: Renderer, BoxCollider, Camera, AudioSource,
// AudioClip, Material, TextAsset, and the inspector attributes. Nothing is drawn or heard.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingLayerID;
        public int sortingOrder;
    }

    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    /// <summary>An orthographic camera whose screen units are world units.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns the camera of the first live object that has one, whatever its tag or enabled
        /// flag; Unity returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject gameObject in Engine.Objects)
                {
                    Camera camera = gameObject.GetComponent<Camera>();
                    if (camera != null)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Hands the point back unchanged, where Unity maps screen pixels to world space through
        /// the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>Keeps the last clip played and its volume instead of sounding it.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip lastPlayed;
        public float lastVolume;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            lastPlayed = clip;
            lastVolume = volume * volumeScale;
        }
    }

    public class Material : Object
    {
        System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return floats.TryGetValue(propertyName, out value) ? value : 0;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
