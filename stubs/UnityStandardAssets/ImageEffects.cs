// Stand-in for Unity's standard-assets camera image effects: they hold their strength; nothing is rendered.
namespace UnityStandardAssets.ImageEffects
{
    public class Fisheye : UnityEngine.MonoBehaviour
    {
        public float strengthX = 0.05f;
        public float strengthY = 0.05f;
    }

    public class MotionBlur : UnityEngine.MonoBehaviour
    {
        public float blurAmount = 0.8f;
    }
}
