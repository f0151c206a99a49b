using UnityEngine;
using UnityEngine.SceneManagement;

// The Loading scene: loads the data tables and the ads once, then the scene named by PlayerPrefs "LoadSceneName".
public class UILoading : MonoBehaviour {

    public void Start() {
        TDataTable_ArenaInfo.Instance.LoadAllTable();
        TDataTable_FacadeInfo.Instance.LoadAllTable();
        TDataTable_Heros.Instance.LoadAllTable();
        TDataTable_Reasearch.Instance.LoadAllTable();
        Singleton<ADSManager>.Instance.Init();

        string sceneName = PlayerPrefs.GetString("LoadSceneName", "MainMenu");
        SceneManager.LoadScene(sceneName);
    }
}
