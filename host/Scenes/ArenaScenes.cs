// Arena and tutorial scenes: not built yet (a later helper fills this in).
public static class ArenaScenes {
    public static bool TryBuild(string sceneName) {
        return false;
    }
}
