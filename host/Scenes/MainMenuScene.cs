// The "MainMenu" scene: UIPanel_MainMenu with its widgets, the hero gallery (UIPanel_Heros), AudioManager, camera.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The scene is wired field by field: each widget is created under the panel and assigned to its
/// serialized field by name through Set.
/// </summary>
public static class MainMenuScene {
    public static void Build() {
        MakeCamera();
        Make<AudioManager>("AudioManager");

        var menu = Make<UIPanel_MainMenu>("MainMenu");
        Transform root = menu.transform;
        // InputName is parented under the root but not assigned through Set.
        Make<InputField>("InputName", root);
        Set(menu, "GameVers", Make<Text>("GameVers", root));
        Set(menu, "BtnQuit", Make<Button>("BtnQuit", root));
        Set(menu, "BtnLeaderboard", Make<Button>("BtnLeaderboard", root));
        Set(menu, "BtnRating", Make<Button>("BtnRating", root));
        var moreGames = Make<Button>("BtnMoreGames", root);
        Set(menu, "BtnMoreGames", moreGames);
        // BtnMoreGames is the only button given a click listener here; the others are only
        // assigned.
        moreGames.onClick.AddListener(menu.OnBtnMoreGames);
        Set(menu, "BtnLeft", Make<Button>("BtnLeft", root));
        Set(menu, "BtnRight", Make<Button>("BtnRight", root));
        var skinBtn = Make<Button>("SkinBtn", root);
        Set(menu, "SkinBtn", skinBtn);
        Set(menu, "SkinCurr", Quiet(Make<Image>("SkinCurr", skinBtn.transform)));
        Set(menu, "ArenaBanner", Quiet(Make<Image>("ArenaBanner", root)));
        Set(menu, "ArenaSprite", Quiet(Make<Image>("ArenaSprite", root)));
        Set(menu, "ArenaName", Make<Text>("ArenaName", root));

        // Panel_Locked holds the arena description and unlock info. Panel_Unlocked below holds the
        // best score, the stars and crowns, and BtnPlay.
        var locked = Make("Panel_Locked", root);
        Set(menu, "Panel_Locked", locked);
        Set(menu, "ArenaDescr", Make<Text>("ArenaDescr", locked.transform));
        Set(menu, "ArenaUnlockInfo", Make<Text>("ArenaUnlockInfo", locked.transform));

        var unlocked = Make("Panel_Unlocked", root);
        Set(menu, "Panel_Unlocked", unlocked);
        Set(menu, "BestScore", Make<Text>("BestScore", unlocked.transform));
        var stars = Make("PanelStars", unlocked.transform);
        var crowns = Make("PanelCrowns", unlocked.transform);
        // One six-element array spans both panels. Indices 0 to 2 become Star1 to Star3 under
        // PanelStars, and indices 3 to 5 become Crown4 to Crown6 under PanelCrowns, because the
        // names use i + 1.
        var bestStars = new Image[6];
        for (int i = 0; i < 6; i++) {
            bestStars[i] = i < 3 ? Make<Image>("Star" + (i + 1), stars.transform) : Make<Image>("Crown" + (i + 1), crowns.transform);
        }
        Set(menu, "BestStars", bestStars);
        Set(menu, "PanelStars", stars);
        Set(menu, "PanelCrowns", crowns);
        Set(menu, "BtnPlay", Make<Button>("BtnPlay", unlocked.transform));
        Set(menu, "UsedRndWeapon", Make<Toggle>("UsedRndWeapon", root));

        var money = Make("PanelMoney", root);
        Set(menu, "PanelMoney", money);
        Set(menu, "GemNums", Make<Text>("GemNums", money.transform));
        Set(menu, "GemBtnPlus", Make<Button>("GemBtnPlus", money.transform));

        // The hero panel is built after the whole main menu and assigned to it last.
        Set(menu, "Panel_Heros", BuildHeros(menu));
    }

    /// <summary>
    /// Builds one card per entry that the facade table reports; a count of 0 leaves an empty array.
    /// The panel points back to the menu through mainMenu.
    /// </summary>
    static UIPanel_Heros BuildHeros(UIPanel_MainMenu menu) {
        var heros = Make<UIPanel_Heros>("Panel_Heros");
        Set(heros, "mainMenu", menu);
        Set(heros, "btnClose", Make<Button>("BtnClose", heros.transform));
        var view = Make<ScrollRect>("HeroView", heros.transform);
        Set(heros, "heroView", view);

        int count = TDataTable_FacadeInfo.Instance.GetMaxCount();
        var elems = new UIPanel_Heros.THeroElems[count];
        for (int i = 0; i < count; i++) {
            elems[i] = new UIPanel_Heros.THeroElems { GO = BuildCard(i, view.transform) };
        }
        Set(heros, "heroElems", elems);
        // The panel is deactivated before it is returned, so the scene starts with it hidden.
        heros.gameObject.SetActive(false);
        return heros;
    }

    /// <summary>
    /// The card only creates named child objects and sets no fields. The card's GameObject is what
    /// goes into THeroElems.GO.
    /// </summary>
    static GameObject BuildCard(int index, Transform parent) {
        GameObject card = Make("Card" + index, parent);
        Transform t = card.transform;
        Make<Text>("Name", t);
        Make<Text>("HPVal", t);
        Quiet(Make<Image>("HeroIcon", t));
        Quiet(Make<Image>("Quality", t));
        Make<Image>("Locked", t);
        var tryBtn = Make<Button>("TryBtn", t);
        Make<Text>("TryValue", tryBtn.transform);
        Make<Image>("Selected", t);
        Make<Button>("SelectBtn", t);
        var armor = Make("ARMORIcon", t);
        Make<Text>("ARMORVal", armor.transform);
        var research = Make("REASEARCHIcon", t);
        // Three research slots, REASEARCHVal_0 to REASEARCHVal_2, each hold one Value image.
        for (int i = 0; i < 3; i++) {
            var val = Make("REASEARCHVal_" + i, research.transform);
            Quiet(Make<Image>("Value", val.transform));
        }
        var mastery = Make("MASTERYIcon", t);
        // One image per mastery: five in all, named as listed.
        foreach (string name in new[] { "Fist", "Bomb", "Gun", "Bow", "Staff" }) {
            Make<Image>(name, mastery.transform);
        }
        Make<Text>("GeniusDescr", t);
        return card;
    }
}
