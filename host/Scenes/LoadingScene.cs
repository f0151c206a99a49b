// The "Loading" scene: one object holding the project's UILoading script.
public static class LoadingScene {
    public static void Build() {
        SceneKit.Make<UILoading>("Loading");
    }
}
