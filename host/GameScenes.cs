// The game scenes (CasualGame, ArcadeGame) and the prefabs they pool.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Called from Register. Nothing is built here. Each lambda holds off on GameScene until its
	/// builder is invoked, and both modes share GameScene, differing only in their stage, progress
	/// and lose-panel types.
	/// </summary>
	static void RegisterGame()
	{
		Engine.sceneBuilders["CasualGame"] = () => GameScene(typeof(CasualStage), typeof(CasualProgressCtrl), typeof(LosePanelCasualCtrl));
		// Arcade passes ArcadeStage, so the CasualStage check in GameScene leaves this scene
		// without a WinPanel.
		Engine.sceneBuilders["ArcadeGame"] = () => GameScene(typeof(ArcadeStage), typeof(ArcadeProgressCtrl), typeof(LosePanelCtrl));
	}

	// The play scene: layers, audio, the stage with its board, the in-game UI and the panels.
	static void GameScene(Type _stage, Type _progress, Type _lose)
	{
		Camera();
		// Scene.Make creates each root the first time and reuses it when found by name, so later
		// paths under the same root attach to the object made here.
		foreach (string layer in new string[] { "/ui", "/effect", "/item", "/background" })
			Scene.Make(layer, typeof(exLayer));
		// Only the first Make creates /audios. The other three find it and add their AudioSource
		// to a new child.
		foreach (string audio in new string[] { "fx", "timer", "danger", "music" })
			Scene.Make("/audios/" + audio, typeof(AudioSource));

		// The managers wake before the stage, which uses them in its Awake.
		GameObject stage = Scene.Make("/GameStage", typeof(GameStageAssetMng), typeof(GameStagePoolMng), typeof(GameStageAudioMng), _stage, typeof(GameStageUI));
		// The asset lists and pool prefabs are set right after their components exist and before
		// the Fill pass at the end. Fill leaves non-null fields alone, so these values survive it.
		Assets(stage.GetComponent<GameStageAssetMng>());
		Pools(stage.GetComponent<GameStagePoolMng>());
		Scene.Make("/GameStage/Board", typeof(Board));
		Scene.Make("/GameStage/ComboState", typeof(ComboState));
		Scene.Make("/GameStage/TutorialCtrl", typeof(TutorialCtrl));
		GameStage gs = stage.GetComponent<GameStage>();
		gs.reviveCtrl = Scene.Make("/GameStage/ReviveCtrl", typeof(ReviveCtrl)).GetComponent<ReviveCtrl>();
		// Values set here are kept, because Fill only fills fields that read as null and a boxed
		// value never does.
		gs.reviveCtrl.reviveDuration = 5;
		gs.scanLineCtrl = Scene.Make("/GameStage/ScanlineCtrl", typeof(ScanlineCtrl)).GetComponent<ScanlineCtrl>();
		gs.moveUpIndicator = Indicator("/GameStage/MoveUpIndicator");
		gs.dropDownIndicator = Indicator("/GameStage/DropDownIndicator");

		InGamePanelCtrl inGame = Scene.Make("/inGameUI/InGamePanel", typeof(exUIPanel), typeof(InGamePanelCtrl)).GetComponent<InGamePanelCtrl>();
		inGame.goalAnnounce = Scene.Make("/inGameUI/InGamePanel/GoalAnnounce", typeof(Animation), typeof(GoalAnnounce)).GetComponent<GoalAnnounce>();
		inGame.goalAnnounce.goalDesc = Font("/inGameUI/InGamePanel/GoalAnnounce/goalDesc", "Level [n]");
		inGame.spellAnnouncer = Scene.Make("/inGameUI/InGamePanel/SpellAnnouncer", typeof(Animation), typeof(SpellAnnouncer)).GetComponent<SpellAnnouncer>();
		inGame.bgMng = Scene.Make("/inGameUI/InGamePanel/BackgroundFrame", typeof(BackgroundFrame)).GetComponent<BackgroundFrame>();
		// TextFX makes the popFX child first, so winTxt's own object already exists when Font adds
		// the font to it.
		inGame.winTxt = new exSpriteFont[] { TextFX("/inGameUI/InGamePanel/winTxt", "Clear!") };
		HeroDisplay hero = Scene.Make("/inGameUI/InGamePanel/Responsive/HeroDisplay", typeof(HeroDisplay)).GetComponent<HeroDisplay>();
		hero.spells = new SpellBtn[3];
		for (int i = 0; i < 3; i++)
			hero.spells[i] = Scene.Make("/inGameUI/InGamePanel/Responsive/HeroDisplay/SpellBtn" + i, typeof(exUIButton), typeof(SpellBtn)).GetComponent<SpellBtn>();
		LevelUpCtrl levelUp = Scene.Make("/inGameUI/LevelUpCtrl", typeof(LevelUpCtrl)).GetComponent<LevelUpCtrl>();
		levelUp.speedlines = new ParticleSystem[2];
		for (int i = 0; i < 2; i++)
			levelUp.speedlines[i] = Scene.Make("/inGameUI/LevelUpCtrl/speedline" + i, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		levelUp.txtLevelUp = Font("/inGameUI/LevelUpCtrl/txtLevelUp", "Level up!");
		Scene.Make("/inGameUI/DangerCtrl", typeof(DangerCtrl)).GetComponent<DangerCtrl>().text = Font("/inGameUI/DangerCtrl/text", "Danger!");
		Scene.Make("/inGameUI/FreezeCtrl", typeof(FreezeCtrl));
		Scene.Make("/inGameUI/ProgressCtrl", _progress);

		// Panel moves each panel to x 2000, past the 1500 limit Program.Shown uses, so they all
		// start out of view.
		Panel("/ui/PausePanel", typeof(PausePanelCtrl));
		// Only the casual scene gets a WinPanel, and its fields are wired by hand before the Fill
		// pass.
		if (_stage == typeof(CasualStage))
		{
			WinPanelCtrl win = Panel("/ui/WinPanel", typeof(WinPanelCtrl)).GetComponent<WinPanelCtrl>();
			win.title = Font("/ui/WinPanel/title", "Quest [n] cleared");
			win.stepStr = "Moves left";
			win.timeStr = "Seconds left";
			win.stars = Sprites("/ui/WinPanel/star", 3);
			win.starFX = Sprites("/ui/WinPanel/starFX", 3);
			foreach (exSprite fx in win.starFX)
				fx.gameObject.AddComponent<exSpriteAnimation>();
			// The two buttons carry handler-style names. If the panel script has OnRestart or
			// OnContinue handlers, the Buttons pass finds these same objects through Make and
			// binds to them, and since they already carry an exUIButton no second control is
			// added.
			win.btns = new exUIButton[] { Scene.Make("/ui/WinPanel/OnRestart", typeof(exUIButton)).GetComponent<exUIButton>(), Scene.Make("/ui/WinPanel/OnContinue", typeof(exUIButton)).GetComponent<exUIButton>() };
			win.radialLight = Scene.Make("/ui/WinPanel/radialLight", typeof(exSprite), typeof(Animation)).GetComponent<exSprite>();
			TextFX("/ui/WinPanel/score", "");
			TextFX("/ui/WinPanel/goldEarned", "");
		}
		Panel("/ui/LosePanel", _lose);
		Panel("/ui/BuyPanel", typeof(InGameBuyPanelCtrl));
		Panel("/ui/GiftBuyPanel", typeof(GiftBuyPanelCtrl));
		// Setting isBuyPanel to false is the only difference from the buy panel made just above.
		Panel("/ui/GiftGotPanel", typeof(GiftBuyPanelCtrl)).GetComponent<GiftBuyPanelCtrl>().isBuyPanel = false;
		TipsPanelCtrl tips = Panel("/ui/TipsPanel", typeof(TipsPanelCtrl)).GetComponent<TipsPanelCtrl>();
		tips.newModeNotice = "Arcade mode is open: try it from the Prepare panel!";
		Font("/ui/TipsPanel/txtContinue", "Tap to continue");
		Panel("/ui/TutorialPanel", typeof(TutorialPanelCtrl));

		Scene.Make("/BackgroundLayout", typeof(BackgroundLayout));

		// Fill runs after every hand-set field, so it only supplies what is still null. It must
		// come before the Buttons pass so that scripts Fill creates under the roots are bound as
		// well.
		foreach (GameObject root in Engine.Roots())
			Scene.Fill(root);
		// Inactive objects are included (true). Buttons itself returns at once for components
		// outside the game's assembly.
		foreach (GameObject root in Engine.Roots())
			foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true))
				Buttons(m, m.transform);
	}

	/// <summary>
	/// Art names its entries by index, so Art(2, "lock") yields textures lock0 and lock1.
	/// </summary>
	static void Assets(GameStageAssetMng _a)
	{
		_a.coinBGTextures = Art(Game.coinMaxLevel, "coin");
		_a.coinIconTextures = Art(Game.coinMaxLevel, "coinIcon");
		// Unlike Art, Clips gives every clip the same name, flip here, with a null end message.
		_a.coinExchangeAnims = Clips(Game.coinMaxLevel, "flip", null);
		_a.lockTextures = Art(2, "lock");
		_a.unlockAnims = Clips(2, "unlock", null);
		_a.shieldTextures = Art(2, "shield");
		_a.unshieldAnims = Clips(2, "unshield", null);
		// There is one texture per named member of each enum, so adding a member adds a texture
		// slot.
		_a.dropItemTextures = Art(Enum.GetValues(typeof(DropItemType)).Length, "dropItem");
		_a.blockerTextures = Art(Enum.GetValues(typeof(BlockerType)).Length, "blocker");
		_a.specialGridTexture = Art(Enum.GetValues(typeof(GridAttr)).Length, "grid");
		_a.arrowTextures = Art((int)ArrowInfo.ArrowType.MAX_COUNT, "arrow");
		_a.currencyIcon = Art(Enum.GetValues(typeof(CurrencyType)).Length, "currency");
		_a.currencyTxt = "$";
		_a.tiledBoardTexture = Art(1, "boardTile");
	}

	// Sizes hold a full 9x7 board with its rising and dropping rows, and the effects of a busy board.
	static void Pools(GameStagePoolMng _p)
	{
		// BoardItem builds a coin with an spCoin sprite and, because the name ends in Anim, an
		// spAnim animation.
		_p.coinPool.prefab = Prefab("coin", () => BoardItem(typeof(Coin), "spCoin", "spAnim"));
		_p.coinPool.size = 120;
		_p.dropItemPool.prefab = Prefab("dropItem", () => BoardItem(typeof(DropItem), "sprite", "spAnim"));
		_p.dropItemPool.size = 20;
		_p.blockerPool.prefab = Prefab("blocker", () => BoardItem(typeof(Blocker), "sprite"));
		_p.blockerPool.size = 80;
		_p.specialGridPool.prefab = Prefab("specialGrid", () => Filled(new GameObject("specialGrid", typeof(exSprite), typeof(SpecialGrid))));
		_p.specialGridPool.size = 80;
		_p.markTargetFXPool.prefab = Prefab("markTargetFX", () => Animated(new GameObject("markTargetFX", typeof(exSprite), typeof(exSpriteAnimation), typeof(MarkTargetFX)), "OnFinish", "unmarkTarget"));
		_p.markTargetFXPool.size = 10;
		_p.arrowPool.prefab = Prefab("arrow", () => new GameObject("arrow", typeof(exSprite)));
		_p.arrowPool.size = 20;
		// All eight clips send the same message, Finish, whichever one plays.
		_p.simpleFXPool.prefab = Prefab("simpleFX", () => Animated(new GameObject("simpleFX", typeof(exSprite), typeof(exSpriteAnimation), typeof(exSimpleFX)), "Finish",
			"explosion", "midasClear", "iceBreak", "popFX", "dust", "crystalTrigger", "crystalTriggerStrong", "blockBreak"));
		_p.simpleFXPool.size = 40;
		_p.superCoinFXPool.prefab = Prefab("superCoinFX", () =>
		{
			GameObject go = new GameObject("superCoinFX", typeof(Animation), typeof(SuperCoinFX));
			go.GetComponent<Animation>()["superCoin"].endMessage = "OnSuperCoinFXEnd";
			return go;
		});
		_p.superCoinFXPool.size = 5;
		_p.scoreFXPool.prefab = Prefab("scoreFX", () => Filled(new GameObject("scoreFX", typeof(exSpriteFont), typeof(ScoreDisplay))));
		_p.scoreFXPool.size = 40;
		_p.questGoalPool.prefab = Prefab("questGoal", () => Filled(new GameObject("questGoal", typeof(QuestGoalDisplay))));
		_p.questGoalPool.size = 10;
		_p.lineClearFXPool.prefab = Prefab("lineClearFX", () => Filled(new GameObject("lineClearFX", typeof(LineClearFX))));
		_p.lineClearFXPool.size = 10;
		_p.debugBlock = Prefab("debugBlock", () => new GameObject("debugBlock", typeof(exSprite)));
	}

	// A board item: the sprites the item script names, armour and ice that animate, and a
	// highlight for coins.
	static GameObject BoardItem(Type _type, params string[] _parts)
	{
		// The object takes the item type's name. Its ItemType is Coin or Blocker for those two
		// types and DropItem for any other, and only blockers are made non-draggable; for example,
		// typeof(DropItem) gives ItemType.DropItem with draggable true.
		GameObject go = new GameObject(_type.Name, _type);
		((Item)go.GetComponent(_type)).type = _type == typeof(Coin) ? ItemType.Coin : _type == typeof(Blocker) ? ItemType.Blocker : ItemType.DropItem;
		((Item)go.GetComponent(_type)).draggable = _type != typeof(Blocker);
		// Parts ending in Anim get an animation and the rest a sprite, so "sprite" and "spAnim"
		// give one of each.
		foreach (string part in _parts)
			Part(go, part, part.EndsWith("Anim") ? typeof(exSpriteAnimation) : typeof(exSprite));
		// Every item, whatever its type, gets these three parts, each with a sprite and an
		// animation.
		foreach (string part in new string[] { "armor", "ice", "highlight" })
			Part(go, part, typeof(exSprite), typeof(exSpriteAnimation));
		// Fill runs after the parts exist, so a component field named like a part (for example
		// spCoin) is given that child instead of a new one.
		return Filled(go);
	}

	static GameObject Part(GameObject _parent, string _name, params Type[] _types)
	{
		GameObject go = new GameObject(_name, _types);
		go.transform.parent = _parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	// An effect whose clips send _message to it when they end, so it goes back to its pool.
	static GameObject Animated(GameObject _go, string _message, params string[] _clips)
	{
		foreach (string clip in _clips)
			_go.GetComponent<exSpriteAnimation>().animations.Add(Clips(1, clip, _message)[0]);
		return Filled(_go);
	}

	static exSpriteAnimationClip[] Clips(int _count, string _name, string _endMessage)
	{
		exSpriteAnimationClip[] clips = new exSpriteAnimationClip[_count];
		for (int i = 0; i < _count; i++)
		{
			clips[i] = new exSpriteAnimationClip();
			clips[i].name = _name;
			clips[i].endMessage = _endMessage;
		}
		return clips;
	}

	static SpawnIndicator Indicator(string _path)
	{
		SpawnIndicator ind = Scene.Make(_path, typeof(SpawnIndicator)).GetComponent<SpawnIndicator>();
		ind.sprites = Sprites(_path + "/sprite", 1);
		return ind;
	}

	static exSpriteFont Font(string _path, string _text)
	{
		exSpriteFont font = Scene.Make(_path, typeof(exSpriteFont)).GetComponent<exSpriteFont>();
		font.text = _text;
		return font;
	}

	// A text with the pop effect that its panel finds under it.
	static exSpriteFont TextFX(string _path, string _text)
	{
		// Making popFX also makes the text's own object at _path, which Font then finds and gives
		// the font.
		Scene.Make(_path + "/popFX", typeof(exSprite), typeof(exSpriteAnimation), typeof(exSimpleFX));
		return Font(_path, _text);
	}
}
