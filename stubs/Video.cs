// Stand-in for Unity's video player (UnityEngine.Video): play state and target texture; nothing is decoded.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
