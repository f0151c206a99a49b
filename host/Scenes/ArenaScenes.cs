// Arena and tutorial scenes (host/Scenes/Arena), and the sandbox scenes of the scene components (host/Scenes/Components).
public static class ArenaScenes {
    public static bool TryBuild(string sceneName) {
        return ArenaSceneBuilder.TryBuild(sceneName) || ComponentScenes.TryBuild(sceneName);
    }
}
