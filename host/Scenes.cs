// The scenes and prefabs the Unity editor held: each builder makes the objects at the paths the
// game looks up, adds the components, sets what the game reads from the scene, and lets
// Scene.Fill do the rest.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// x 2000 is past the 1500 limit of Program.Shown, so a panel placed here counts as out of
	/// view.
	/// </summary>
	static readonly Vector3 offScreen = new Vector3(2000, 0, 0);

	public static void Register()
	{
		// Scene names map to builders, and RegisterGame adds the two play scenes to the same
		// table.
		Engine.sceneBuilders["Game"] = First;
		Engine.sceneBuilders["MainMenu"] = MainMenu;
		// The loading and connecting prefabs share one shape: a sprite, an animation and a colour
		// controller, plus their own script.
		Engine.prefabBuilders["Prefabs/loading"] = () => Cover(typeof(Loading));
		Engine.prefabBuilders["Prefabs/connecting"] = () => Cover(typeof(Connecting));
		RegisterGame();
	}

	// The first scene: the camera and the Game object with the plug-ins.
	static void First()
	{
		Camera();
		GameObject game = Scene.Make("/Game", typeof(IAPCtrl), typeof(KTPlayCtrl), typeof(Metrics), typeof(UmengManager), typeof(Example), typeof(Game));
		// entryStage is read from the Game component before Fill runs, and the scene of that name
		// is then built by Splash.
		Engine.sceneBuilders[game.GetComponent<Game>().entryStage] = Splash;
		Scene.Fill(game);
	}

	// Every scene has its camera, with the sprite renderer and the UI manager on it.
	static void Camera()
	{
		// An orthographic size of 568 makes the view 1136 world units tall around the camera,
		// which sits at z -10.
		GameObject cam = Scene.Make("/Main Camera", typeof(Camera), typeof(ex2DRenderer), typeof(exUIMng));
		cam.GetComponent<Camera>().orthographicSize = 568;
		cam.transform.position = new Vector3(0, 0, -10);
	}

	static void Splash()
	{
		// Fill runs first so that recoverPanel, if the script left it null, exists before its
		// transform is read. Font then reuses any title or content child Fill made.
		Camera();
		GameObject go = Scene.Make("/Splash", typeof(SplashStage));
		Scene.Fill(go);
		SplashStage splash = go.GetComponent<SplashStage>();
		Font("/Splash/recoverPanel/title", "Unfinished game");
		Font("/Splash/recoverPanel/content", "Go on with your last game?");
		Buttons(splash, splash.recoverPanel.transform);
	}

	static GameObject Cover(Type _type)
	{
		return Filled(new GameObject(_type.Name, typeof(exSprite), typeof(exSpriteAnimation), typeof(exSpriteColorController), _type));
	}

	static void MainMenu()
	{
		Camera();
		foreach (string layer in new string[] { "/ui", "/modalUI", "/status" })
			Scene.Make(layer, typeof(exLayer));
		Scene.Make("/audios/fx", typeof(AudioSource));
		GameObject stage = Scene.Make("/MainMenuStage", typeof(MainMenuStageAssetMng), typeof(MainMenuStagePoolMng), typeof(MusicCtrl), typeof(MainMenuStageAudioMng), typeof(MainMenuStage), typeof(MainMenuStageUI));
		stage.GetComponent<MainMenuStageAssetMng>().currencyIcon = Art(2, "currency");
		stage.GetComponent<MainMenuStageAssetMng>().currencyTxt = "$";
		MainMenuStagePoolMng pools = stage.GetComponent<MainMenuStagePoolMng>();
		pools.upgradeFXPool.prefab = Prefab("upgradeFX", () => Filled(new GameObject("fx", typeof(exSprite), typeof(exSpriteAnimation), typeof(exSimpleFX))));
		pools.upgradeFXPool.size = 4;

		Panel("/ui/HomePanel", typeof(HomePanelCtrl));
		StartGamePanelCtrl prepare = Panel("/ui/StartGamePanel", typeof(StartGamePanelCtrl)).GetComponent<StartGamePanelCtrl>();
		prepare.spells = new SpellSelEntry[3];
		for (int i = 0; i < 3; i++)
			prepare.spells[i] = Scene.Make("/ui/StartGamePanel/spell" + i, typeof(exUIButton), typeof(SpellSelEntry)).GetComponent<SpellSelEntry>();
		prepare.heroSelEntry = Scene.Make("/ui/StartGamePanel/heroSelEntry", typeof(exSpriteColorController), typeof(HeroSelEntry)).GetComponent<HeroSelEntry>();
		prepare.unlockConfirm = Scene.Make("/ui/StartGamePanel/unlockConfirm", typeof(exSpriteColorController), typeof(UnlockConfirm)).GetComponent<UnlockConfirm>();
		prepare.spellDisplay = Scene.Make("/ui/StartGamePanel/spellDisplay", typeof(exSpriteColorController), typeof(SpellDisplay)).GetComponent<SpellDisplay>();
		Font("/ui/StartGamePanel/heroSelEntry/starterUnlock", "In the starter pack");

		GoldShopPanelCtrl shop = Panel("/ui/GoldShopPanel", typeof(GoldShopPanelCtrl)).GetComponent<GoldShopPanelCtrl>();
		List("/ui/GoldShopPanel");
		shop.shopEntryPrefab = Prefab("shopEntry", () =>
		{
			GameObject go = new GameObject("ShopEntry", typeof(exUIButton), typeof(ShopEntry));
			// The entry's btn field points at its own button. Entry sizes the row, fills it and
			// binds its handlers to that same button, since the script shares its object with an
			// exUIButton.
			go.GetComponent<ShopEntry>().btn = go.GetComponent<exUIButton>();
			go.GetComponent<ShopEntry>().currencyTxt = "$";
			return Entry(go);
		});
		shop.freeGoldPrefab = Prefab("freeGold", () => Entry(new GameObject("entry", typeof(exUIButton))));

		QuestSelPanelCtrl questSel = Panel("/ui/QuestSelPanel", typeof(QuestSelPanelCtrl)).GetComponent<QuestSelPanelCtrl>();
		List("/ui/QuestSelPanel");
		questSel.btnQuestPrefab = Prefab("btnQuest", () =>
		{
			// bg and radialLight are used after Entry has run Fill on the row, and each then gets
			// an Animation.
			BtnQuestSel btn = Entry(typeof(BtnQuestSel)).GetComponent<BtnQuestSel>();
			btn.bg.gameObject.AddComponent<Animation>();
			btn.radialLight.gameObject.AddComponent<Animation>();
			return btn.gameObject;
		});
		// Twelve markers, 001 to 012, are stacked 120 apart: i = 3 gives "003" at local y 360, and
		// i = 12 gives "012" at y 1440.
		questSel.locRoot = Scene.Make("/ui/QuestSelPanel/locRoot").transform;
		for (int i = 1; i <= 12; i++)
			Scene.Make("/ui/QuestSelPanel/locRoot/" + i.ToString("000"), typeof(exSprite)).transform.localPosition = new Vector3(0, i * 120, 0);
		questSel.blockers = new QuestBlocker[2];
		for (int i = 0; i < 2; i++)
		{
			questSel.blockers[i] = Scene.Make("/ui/QuestSelPanel/blocker" + i, typeof(QuestBlocker)).GetComponent<QuestBlocker>();
			questSel.blockers[i].lockedStr = "Collect more stars to go on";
			questSel.blockers[i].unlockedStr = "Unlocked";
		}

		DifficultyPanelCtrl difficulty = Panel("/ui/DifficultyPanel", typeof(DifficultyPanelCtrl)).GetComponent<DifficultyPanelCtrl>();
		difficulty.difficultyEntryPrefab = Prefab("difficultyEntry", () => Filled(new GameObject("difficultyEntry", typeof(DifficultyEntry))));
		LeaderboardPanelCtrl leaderboard = Panel("/ui/LeaderboardPanel", typeof(LeaderboardPanelCtrl)).GetComponent<LeaderboardPanelCtrl>();
		List("/ui/LeaderboardPanel");
		leaderboard.entryPrefab = Prefab("leaderboardEntry", () => Entry(typeof(LeaderboardEntry)));
		Font("/ui/LeaderboardPanel/txtConnectionError", "Cannot connect to the leaderboard");
		UpgradePanelCtrl upgrade = Panel("/ui/UpgradePanel", typeof(UpgradePanelCtrl)).GetComponent<UpgradePanelCtrl>();
		List("/ui/UpgradePanel");
		upgrade.upgradeEntryPrefab = Prefab("upgradeEntry", () => Entry(typeof(UpgradeEntry)));

		OptionPanelCtrl option = Panel("/ui/OptionPanel", typeof(OptionPanelCtrl)).GetComponent<OptionPanelCtrl>();
		// Two title fonts and two status fonts sit under panelBtn, with index 0 and 1 matching the
		// Music and Sound titles set below.
		option.txtBtnTitles = new exSpriteFont[2];
		option.txtBtnStatus = new exSpriteFont[2];
		for (int i = 0; i < 2; i++)
		{
			option.txtBtnTitles[i] = Font("/ui/OptionPanel/panelBtn/title" + i, "");
			option.txtBtnStatus[i] = Font("/ui/OptionPanel/panelBtn/status" + i, "");
		}
		option.strBtnTitles = new string[] { "Music", "Sound" };
		option.strStatusOn = "ON ";
		option.strStatusOff = "OFF ";
		// The fonts above already made panelBtn, so Make returns that object and the field gets
		// it.
		option.panelBtn = Scene.Make("/ui/OptionPanel/panelBtn");

		// The status panel is moved back to the origin, so unlike the other panels it starts in
		// view.
		Panel("/status/StatusPanel", typeof(StatusPanelCtrl)).transform.position = Vector3.zero;
		Panel("/modalUI/BuyConfirmPanel", typeof(BuyConfirmPanelCtrl)).GetComponent<BuyConfirmPanelCtrl>().fullEnergyPrice = 10;
		QuestInfoPanelCtrl questInfo = Panel("/modalUI/QuestInfoPanel", typeof(QuestInfoPanelCtrl)).GetComponent<QuestInfoPanelCtrl>();
		questInfo.stars = Sprites("/modalUI/QuestInfoPanel/star", 3);
		questInfo.titleStr = "Quest ";
		Panel("/modalUI/StarRewardPanel", typeof(StarRewardPanelCtrl));
		Panel("/modalUI/UnlockNoticePanel", typeof(UnlockNoticePanelCtrl));
		WarningPanelCtrl warning = Panel("/modalUI/WarningPanel", typeof(WarningPanelCtrl)).GetComponent<WarningPanelCtrl>();
		// strTitle, strContent and strBtnTxt each hold three entries in the same order of topics,
		// while strCurrency is a separate list of two.
		warning.strTitle = new string[] { "Not enough [n]", "New version", "Unfinished game" };
		warning.strContent = new string[] { "You need more [n]. Visit the shop?", "Version [n] is out.", "Go on with your last game?" };
		warning.strBtnTxt = new string[] { "Shop", "Update", "Continue" };
		warning.strCurrency = new string[] { "gold", "diamonds" };
		warning.txtBtn = Font("/modalUI/WarningPanel/txtBtn", "Shop");
		Panel("/modalUI/GiftBuyPanel", typeof(GiftBuyPanelCtrl));
		Panel("/modalUI/GiftGotPanel", typeof(GiftBuyPanelCtrl)).GetComponent<GiftBuyPanelCtrl>().isBuyPanel = false;

		// Fill covers every root, but buttons are bound only for scripts under the three UI
		// layers. Make on each layer path just returns the existing root.
		foreach (GameObject root in Engine.Roots())
			Scene.Fill(root);
		foreach (string root in new string[] { "/ui", "/modalUI", "/status" })
			foreach (MonoBehaviour m in Scene.Make(root).GetComponentsInChildren<MonoBehaviour>(true))
				Buttons(m, m.transform);
	}

	// A panel: hidden off screen until the menu's state machine brings it in.
	static GameObject Panel(string _path, Type _ctrl)
	{
		GameObject go = Scene.Make(_path, typeof(exUIPanel), typeof(exSpriteColorController), _ctrl);
		go.transform.position = offScreen;
		return go;
	}

	// The scroll list a panel finds with GetComponentInChildren.
	static void List(string _panel)
	{
		Scene.Make(_panel + "/scrollView", typeof(exUIScrollView));
		Scene.Make(_panel + "/clipping", typeof(exClipping));
	}

	// A list row: a button with its row script, filled like the scene's rows.
	static GameObject Entry(Type _script)
	{
		return Entry(new GameObject(_script.Name, typeof(exUIButton), _script));
	}

	static GameObject Entry(GameObject _go)
	{
		// Rows are sized 600 by 100 before Fill, on whichever control the row carries.
		_go.GetComponent<exUIControl>().height = 100;
		_go.GetComponent<exUIControl>().width = 600;
		Scene.Fill(_go);
		foreach (MonoBehaviour m in _go.GetComponents<MonoBehaviour>())
			Buttons(m, _go.transform);
		return _go;
	}

	static GameObject Filled(GameObject _go)
	{
		Scene.Fill(_go);
		return _go;
	}

	static GameObject Prefab(string _name, Func<GameObject> _build)
	{
		// The builder is registered under the same "host/" key that is loaded on the next line. A
		// result that is not a GameObject comes back as null through the as cast.
		Engine.prefabBuilders["host/" + _name] = _build;
		return Resources.Load("host/" + _name, typeof(GameObject)) as GameObject;
	}

	static exTextureInfo[] Art(int _count, string _name)
	{
		exTextureInfo[] art = new exTextureInfo[_count];
		for (int i = 0; i < _count; i++)
		{
			art[i] = new exTextureInfo();
			art[i].name = _name + i;
		}
		return art;
	}

	static exSprite[] Sprites(string _path, int _count)
	{
		exSprite[] sprites = new exSprite[_count];
		for (int i = 0; i < _count; i++)
			sprites[i] = Scene.Make(_path + i, typeof(exSprite)).GetComponent<exSprite>();
		return sprites;
	}

	// The script fields that hold a handler's button (src shows, hides or locks them).
	static readonly Dictionary<string, string> buttonFields = new Dictionary<string, string> {
		{ "OnRollLeft", "btnLeft" }, { "OnRollRight", "btnRight" }, { "OnUnlock", "btnUnlock" },
		{ "OnStarterPackBuy", "btnStarterPack" }, { "OnIgnoreUpdate", "btnIgnore" }, { "OnShare", "btnShare" } };

	// The buttons the scene bound to a script's handlers (void OnX(exUIEvent)): a script on a
	// button takes its own button's events, any other the button its field holds, else a child
	// button per handler.
	static void Buttons(MonoBehaviour _target, Transform _under)
	{
		// Scripts from outside the game's assembly are skipped, so only the game's scripts get
		// bound buttons.
		if (_target.GetType().Assembly != typeof(Game).Assembly)
			return;
		// When own is set, a script on a button object binds all its handlers to that button.
		bool own = _target.GetComponent<exUIButton>() != null;
		foreach (System.Reflection.MethodInfo m in _target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
		{
			System.Reflection.ParameterInfo[] p = m.GetParameters();
			// A handler is an On... method with a single exUIEvent parameter declared in the
			// game's assembly, so inherited engine methods never qualify.
			if (!m.Name.StartsWith("On") || p.Length != 1 || p[0].ParameterType != typeof(exUIEvent) || m.DeclaringType.Assembly != typeof(Game).Assembly)
				continue;
			// Down is checked first, so OnPressDown and even OnDownUp map to onPressDown. OnBtnUp
			// maps to onPressUp and OnPlay to onClick, and the two Anim names are special cases.
			string evt = m.Name.Contains("Down") || m.Name == "OnHoldAnim" ? "onPressDown" : m.Name.EndsWith("Up") || m.Name == "OnUnholdAnim" ? "onPressUp" : "onClick";
			string field;
			// The mapped field is used only if the type has a public field of that name. Otherwise
			// the child is named after the handler: OnRollLeft goes to btnLeft, but OnPlay goes to
			// OnPlay.
			if (!buttonFields.TryGetValue(m.Name, out field) || _target.GetType().GetField(field) == null)
				field = m.Name;
			// Make reuses a child already at that path, such as a button built by hand or one
			// bound earlier.
			GameObject button = own ? _target.gameObject : Scene.Make(Path(_under) + "/" + field);
			// A control already on the object is kept, so only bare objects get a new exUIButton.
			if (button.GetComponent<exUIControl>() == null)
				button.AddComponent<exUIButton>();
			// There is one Binding per handler, and it resolves the handler and subscribes when
			// the button object wakes.
			Binding b = button.AddComponent<Binding>();
			b.target = _target;
			b.handler = m.Name;
			b.evt = evt;
		}
	}

	static string Path(Transform _t)
	{
		return _t.parent == null ? "/" + _t.name : Path(_t.parent) + "/" + _t.name;
	}
}
