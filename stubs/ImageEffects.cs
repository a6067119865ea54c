// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the camera
// effects the game switches on and off. Nothing is rendered; they are components that can be enabled.
// (The game's own AAMode/Bloom enums of that namespace live in src/.)
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour { }

    public class CameraMotionBlur : PostEffectsBase
    {
    }

    public class TiltShift : PostEffectsBase
    {
    }
}
