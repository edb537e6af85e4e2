// Stand-in for Unity's post-processing stack (UnityEngine.Rendering.PostProcessing): volumes, profiles and effect settings that only hold their state.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }

    public class PostProcessProfile : ScriptableObject
    {
        readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            T s = CreateInstance<T>();
            settings.Add(s);
            return s;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings)
            {
                if (s is T t)
                {
                    outSetting = t;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }
    }

    [System.Serializable]
    public class BoolParameter
    {
        public bool value;

        /// <summary>
        /// Only the value is stored, whereas the library's Override also turns on the parameter's
        /// overrideState.
        /// </summary>
        public void Override(bool x)
        {
            value = x;
        }
    }

    public abstract class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter();
    }

    public class MotionBlur : PostProcessEffectSettings
    {
    }

    public class DepthOfField : PostProcessEffectSettings
    {
    }
}
