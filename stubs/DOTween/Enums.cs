// Stand-in for DOTween (DG.Tweening): the enums the scripts name (Ease, LoopType, PathType, PathMode).
namespace DG.Tweening {
    public enum Ease {
        Linear,
        OutQuad,
        InCubic,
        InOutCubic,
        InOutExpo,
    }

    public enum LoopType {
        Restart,
        Yoyo,
    }

    public enum PathType {
        CatmullRom,
    }

    public enum PathMode {
        Full3D,
    }

    public delegate void TweenCallback();
}
