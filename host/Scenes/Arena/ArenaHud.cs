// The match HUD canvas (GameHUD with its regions and panels) as an arena scene holds it.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class ArenaHud {
    // usedGems: the scoreboard ranks by gems (contest, survival); teamGems: it shows the two team sums.
    public static GameHUD Build(bool usedGems, bool teamGems) {
        // One object holds the GameHUD, a Canvas and a CanvasScaler that scales against 1280x720.
        // UILayer points back at this same object.
        var hud = Make<GameHUD>("GameHUD");
        GameObject go = hud.gameObject;
        go.AddComponent<Canvas>();
        go.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1280, 720);
        Transform root = go.transform;
        hud.UILayer = go;

        var gem = Make<HUDInfoGem>("InfoGem", root);
        Set(gem, "infoGems", Make<Text>("Gems", gem.transform));
        hud.hudMoneyInfo = gem;

        // The countdown object starts hidden. Its three number images are handed over in the order
        // Num3, Num2, Num1.
        var ready = Make<HUDInfoTimedReady>("TimedReady", root);
        GameObject timed = Make("Countdown", ready.transform);
        timed.SetActive(false);
        Set(ready, "goUITimed", timed);
        Set(ready, "NumTimes", new[] { Marker("Num3", timed.transform), Marker("Num2", timed.transform), Marker("Num1", timed.transform) });
        hud.hudTimedReady = ready;

        var limit = Make<HUDInfoTimedLimit>("TimedLimit", root);
        Text times = Make<Text>("Times", limit.transform);
        // The remaining-time text starts hidden.
        times.gameObject.SetActive(false);
        Set(limit, "txtTimes", times);
        hud.hudInfoTimedLimit = limit;

        // The scoreboard gets the same two flags that Build receives.
        hud.hudScoreBoard = ScoreBoard(root, usedGems, teamGems);

        var score = Make<HUDScoreRegion>("ScoreRegion", root);
        Set(score, "scoreText", Make<Text>("Score", score.transform));
        Set(score, "imgStars", Stars(score.transform));
        hud.hudScoreRegion = score;

        // Tweens are added disabled, so nothing plays until the region's own code enables them.
        var info = Make<HUDInfoRegion>("InfoRegion", root);
        info.gameObject.AddComponent<TweenScale>().enabled = false;
        Image infoBG = Quiet(Make<Image>("InfoBG", info.transform));
        infoBG.gameObject.AddComponent<TweenAlpha>().enabled = false;
        Set(info, "infoBG", infoBG);
        Set(info, "infoText", Make<Text>("InfoText", info.transform));
        hud.hudInfoRegion = info;

        var heart = Make<HUDHeartRegions>("HeartRegion", root);
        // The heart region gets an empty lifeImages array, so it starts with zero life images.
        Set(heart, "lifeImages", new Image[0]);
        hud.hudHeartRegion = heart;

        var level = Make<HUDLevelRegions>("LevelRegion", root);
        Set(level, "lvlText", Make<Text>("Level", level.transform));
        Set(level, "exprBar", Make<Slider>("ExpBar", level.transform));
        hud.hudLevelRegion = level;

        hud.hudJoysRegion = Joysticks(root);
        hud.hudResearchRegions = Research(root);
        // The exit button sits directly under the canvas.
        hud.hudExitGame = Make<Button>("BtnExit", root);
        hud.hudPanelOverGame = OverGame(root);
        return hud;
    }

    // A hint panel of the tutorial: an object with its text, hidden until the guide shows it.
    public static GameObject Hint(GameHUD hud, string name, string text) {
        GameObject go = Make(name, hud.transform);
        Make<Text>("Hint", go.transform).text = text;
        go.SetActive(false);
        return go;
    }

    static Image Marker(string name, Transform parent) {
        return Make<Image>(name, parent);
    }

    /// <summary>
    /// Names are built from i + 1, so the result is Star1, Star2, Star3, then Crown4, Crown5,
    /// Crown6.
    /// </summary>
    static Image[] Stars(Transform parent) {
        var stars = new Image[6];
        for (int i = 0; i < 6; i++) {
            stars[i] = Make<Image>((i < 3 ? "Star" : "Crown") + (i + 1), parent);
        }
        return stars;
    }

    /// <summary>
    /// Five rank rows are created inactive. When teamGems is set, rows 0 and 1 are labelled Red and
    /// Blue for the two team sums.
    /// </summary>
    static HUDScoreBoard ScoreBoard(Transform parent, bool usedGems, bool teamGems) {
        var board = Make<HUDScoreBoard>("ScoreBoard", parent);
        var elems = new HUDScoreBoard.TRankElem[5];
        for (int i = 0; i < elems.Length; i++) {
            elems[i] = RankRow("Rank" + (i + 1), board.transform);
            elems[i].GO.SetActive(false);
        }
        if (teamGems) {
            elems[0].name.text = "Red";
            elems[1].name.text = "Blue";
        }
        Set(board, "rankElems", elems);
        // The RankSelf row is built separately and, unlike the five ranked rows, is left active.
        Set(board, "rankSelf", RankRow("RankSelf", board.transform));
        Set(board, "UsedGems", usedGems);
        Set(board, "HasTeamGems", teamGems);
        return board;
    }

    /// <summary>
    /// Each row is an object with three Text children: rank, name and score.
    /// </summary>
    static HUDScoreBoard.TRankElem RankRow(string name, Transform parent) {
        GameObject go = Make(name, parent);
        return new HUDScoreBoard.TRankElem {
            GO = go,
            rank = Make<Text>("Rank", go.transform),
            name = Make<Text>("Name", go.transform),
            score = Make<Text>("Score", go.transform),
        };
    }

    /// <summary>
    /// The move stick, aim stick and fire button all start inactive. Their scale and colour tweens
    /// are added disabled.
    /// </summary>
    static HUDJoysticksRegion Joysticks(Transform parent) {
        var region = Make<HUDJoysticksRegion>("JoysticksRegion", parent);
        Transform t = region.transform;
        var move = Make<ETCJoystick>("JoyMove", t);
        var rotate = Make<ETCJoystick>("JoyRotate", t);
        var fire = Make<ETCButton>("BtnFire", t);
        move.gameObject.SetActive(false);
        rotate.gameObject.SetActive(false);
        fire.gameObject.SetActive(false);
        Set(region, "etcJoyMove", move);
        Set(region, "etcJoyRotate", rotate);
        Set(region, "etcJoyBtnFire", fire);
        var ts = fire.gameObject.AddComponent<TweenScale>();
        ts.enabled = false;
        var tc = fire.gameObject.AddComponent<TweenColor>();
        tc.enabled = false;
        Set(region, "TSJoyBtnFire", ts);
        Set(region, "TCJoyBtnFire", tc);

        // per weapon id: [2 id] on the aim stick, [2 id + 1] on the fire button
        string[] weapons = { "Gloves", "Throw", "Guns", "Bow", "Staff" };
        var thumbs = new Image[10];
        for (int i = 0; i < 10; i++) {
            Transform on = 0 == i % 2 ? rotate.transform : fire.transform;
            thumbs[i] = Quiet(Make<Image>("Thumb" + weapons[i / 2], on));
            thumbs[i].gameObject.SetActive(false);
        }
        Set(region, "WeaponThumbs", thumbs);
        return region;
    }

    /// <summary>
    /// Builds three research cards. Each is a Button whose TweenFlipCards switches between a Face
    /// object and a Reverse image.
    /// </summary>
    static HUDResearchRegions Research(Transform parent) {
        var region = Make<HUDResearchRegions>("ResearchRegions", parent);
        region.hudList = new HUDResearchRegions.HUDUpgrade[3];
        for (int i = 0; i < 3; i++) {
            // the card flips between its face (icon, level, lock) and its back
            var card = Make<Button>("Card" + i, region.transform);
            var flip = card.gameObject.AddComponent<TweenFlipCards>();
            Transform face = Make("Face", card.transform).transform;
            Image back = Quiet(Make<Image>("Reverse", card.transform));
            Set(flip, "Front", face.gameObject);
            Set(flip, "Back", back.gameObject);
            // LV, Icon, Locked and MaskGray all live under the face, so they flip away together.
            // Reverse is the back image itself.
            region.hudList[i] = new HUDResearchRegions.HUDUpgrade {
                GO = card.gameObject,
                Btn = card,
                TFC = flip,
                LV = Make<Text>("LV", face),
                Reverse = back,
                Icon = Quiet(Make<Image>("Icon", face)),
                Locked = Make<Image>("Locked", face),
                MaskGray = Quiet(Make<Image>("MaskGray", face)),
            };
        }
        return region;
    }

    /// <summary>
    /// Every child is built before the panel is deactivated at the end, so the whole panel starts
    /// hidden.
    /// </summary>
    static HUDPanel_OverGame OverGame(Transform parent) {
        var panel = Make<HUDPanel_OverGame>("Panel_OverGame", parent);
        Transform t = panel.transform;
        Set(panel, "txtTitle", Make<Text>("Title", t));
        Set(panel, "txtCurrScore", Make<Text>("CurrScore", t));
        Set(panel, "txtSurvivalTime", Make<Text>("SurvivalTime", t));
        Set(panel, "imgNewRecord", Make<Image>("NewRecord", t));
        GameObject stars = Make("PanelStars", t);
        GameObject crowns = Make("PanelCrowns", t);
        var imgStars = new Image[6];
        // Indices 0 to 2 become Star1 to Star3 under PanelStars, and indices 3 to 5 become Crown4
        // to Crown6 under PanelCrowns. All six also go into imgStars.
        for (int i = 0; i < 6; i++) {
            imgStars[i] = Make<Image>((i < 3 ? "Star" : "Crown") + (i + 1), (i < 3 ? stars : crowns).transform);
        }
        Set(panel, "PanelStars", stars);
        Set(panel, "PanelCrowns", crowns);
        Set(panel, "imgStars", imgStars);
        GameObject gems = Make("Gems", t);
        Set(panel, "ImgGems", Make<Image>("ImgGems", gems.transform));
        Set(panel, "txtGiveGems", Make<Text>("GiveGems", gems.transform));
        Set(panel, "BtnADSGems", Make<Button>("BtnADSGems", t));
        Set(panel, "BtnRetry", Make<Button>("BtnRetry", t));
        Set(panel, "BtnADSRetry", Make<Button>("BtnADSRetry", t));
        // The gem-retry button holds its own GEMRetry text as a child.
        var gemRetry = Make<Button>("BtnGEMRetry", t);
        Set(panel, "BtnGEMRetry", gemRetry);
        Set(panel, "txtGEMRetry", Make<Text>("GEMRetry", gemRetry.transform));
        Set(panel, "BtnHome", Make<Button>("BtnHome", t));
        panel.gameObject.SetActive(false);
        return panel;
    }
}
