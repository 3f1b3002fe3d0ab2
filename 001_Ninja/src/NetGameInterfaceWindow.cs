/*
 * Runs the in-match HUD of an online game. NetGameInterfaceStarter injects the game controller
 * before Init. Init applies the background's gradient sprite and the local player's skin, then
 * subscribes to score and combo changes and builds two arrow pools. The opponent's skin and info
 * stay hidden until SetEnemySkin and UpdatePlayerInfoWidget are called. ShowArrow flies a pooled
 * arrow between the two players' boards, and OnDestroy removes the event handlers.
 */
using UnityEngine;

using System.Collections.Generic;

public class NetGameInterfaceStarter : IWindowStarter {
	protected Ninja.Game gameController;

	public NetGameInterfaceStarter(Ninja.Game gameController) {
		this.gameController = gameController;
	}

	public string GetGroup() {
		return "Net";
	}
	
	public string GetName() {
		return "NetGameInterfaceWindow";
	}
	
	public void SetupModels(ViewController viewController) {
		(viewController as NetGameInterfaceView).gameController = gameController;
	}
}

public class NetGameInterfaceView : ViewController {
	public UISprite GradientImageTop;
	public UISprite GradientImageBottom;

	public UISpineWidget ninjaMe;
	public UILabel ninjaMeName;
	public UISpineWidget ninjaEnemy;
	public UILabel ninjaEnemyName;

	public PlayerInfoWidget NetPlayerInfoWidget;
	public UILabel scoreLabel;
	public UILabel scoresMultiplicatorValue;
	public UILabel comboValue;

	public GameObject infoRoot;

	public NetArrowItem arrowUpPrefab;
	public NetArrowItem arrowDownPrefab;
	public PoolManagerEx poolManager;

	[System.NonSerialized]
	public Ninja.Game gameController;

	SceneLayer guiLayer;

	public NetGameInterfaceView()
	{
	}

	/// <summary>
	/// This is null unless gameController is a NetGame, so ShowArrow needs a net game to have been
	/// injected.
	/// </summary>
	protected Ninja.NetGame netGame
	{
		get {
			return gameController as Ninja.NetGame; 
		}
	}
	
	public override void Init() {
		base.Init();
		var spriteName = gameController.SkinSettings.CurrentBackgroundPrefab.NetGradientSpriteName;
		GradientImageTop.spriteName = spriteName;
		GradientImageBottom.spriteName = spriteName;

		SetNinjaSprite(ninjaMe, PlayerController.Instance.PlayerInfo.CurrentSkinID);
		ninjaMeName.text = PlayerController.Instance.PlayerInfo.Name;

		SetInfoActive(true);
		gameController.ScoreCalculate.OnScoreChanged += UpdateScore;
		if(gameController.ScoreCalculate is NinjaScoresCalculate)
			(gameController.ScoreCalculate as NinjaScoresCalculate).OnComboChanged += OnComboChanged;
		// Both labels are filled once here, without waiting for the first change event.
		UpdateScore();
		OnComboChanged();
		
		ninjaEnemyName.gameObject.SetActive(false);
		ninjaEnemy.gameObject.SetActive(false);

		guiLayer = InstancesManager.SceneLayersManager.GetLayer(SceneLayer.LayerType.GUI);
		// Each pool gets half of maxInstanceCount by integer division, for example 10 each for 20
		// or for 21.
		poolManager.CreatePool<NetArrowItem>(arrowUpPrefab, poolManager.maxInstanceCount / 2);
		poolManager.CreatePool<NetArrowItem>(arrowDownPrefab, poolManager.maxInstanceCount / 2);
		// The template arrows are hidden once the pools have been built from them.
		arrowUpPrefab.gameObject.SetActive(false);
		arrowDownPrefab.gameObject.SetActive(false);
	}

	public void SetEnemySkin(string skinId, List<string> usedSkinModifications) {
		ninjaEnemy.gameObject.SetActive(true);
		SetNinjaSprite(ninjaEnemy, skinId, usedSkinModifications);
	}

	public void UpdatePlayerInfoWidget(NetPlayerInfo playerInfo) {
		NetPlayerInfoWidget.nameLabel.text = playerInfo.NickName;
		NetPlayerInfoWidget.levelLabel.text = playerInfo.Level.ToString();
		NetPlayerInfoWidget.avatarImage.spriteName = playerInfo.AvatarSpriteName;
	}

	void SetNinjaSprite(UISpineWidget skeletonWidget, string skinId, List<string> usedSkinModifications = null) {
		// The model is looked up by the path SkinModel.Path + "." + skinId.
		var skinModel = CurrentGameState.Instance.GetModel<SkinModel>(SkinModel.Path + "." + skinId);
		skeletonWidget.skeletonDataAsset = ElementsFactory.Instance.GetHeroSkeletonAnimationDataAsset(skinModel.HeroPrefab);
		skeletonWidget.Initialize(true);
		skeletonWidget.ReInit();
		// The pose is reset before the modifications are applied, so attachments from an earlier
		// skin do not carry over.
		skeletonWidget.Skeleton.SetToSetupPose();
		// A null list applies the model's own modifications, as for the local player; otherwise
		// the opponent's reported list is used.
		if(usedSkinModifications == null) {
			HeroSkinerModification.SetModifications(skeletonWidget, skinModel);
		} else {
			HeroSkinerModification.SetModifications(skeletonWidget, usedSkinModifications);
		}
	}

	void OnComboChanged() {
		var ninjaScore = (gameController.ScoreCalculate as NinjaScoresCalculate);
		scoresMultiplicatorValue.text = ninjaScore.ComboScoreMultiplier.ToString();
		comboValue.text = ninjaScore.Combo.ToString();
	}

	void UpdateScore() {
		scoreLabel.text = gameController.ScoreCalculate.Score.ToString();
	}

	public void SetInfoActive(bool active) {
		infoRoot.SetActive(active);
	}

	Vector3 GetTowerMiddlePoint(Ninja.Game controller) {
		// Both world points are converted from the game's camera into the GUI camera, so the
		// midpoint is in HUD space.
		var heroPos = controller.hero.transform.position.CamToCam_ConvertPosition(controller.SceneLayer.mainCamera, guiLayer.mainCamera);
		var towerPos = controller.tower.shieldPoint.position.CamToCam_ConvertPosition(controller.SceneLayer.mainCamera, guiLayer.mainCamera);
		return ((heroPos + towerPos) / 2);
	}

	public void ShowArrow(bool fromNetPlayer, bool up) {
		// With fromNetPlayer true the arrow flies from the opponent's board to the local
		// standalone board; with false it flies the other way.
		var from = GetTowerMiddlePoint(fromNetPlayer ? netGame : netGame.standaloneGame);
		var to = GetTowerMiddlePoint(fromNetPlayer ? netGame.standaloneGame : netGame);
		var arrow = poolManager.PopOrCreate<NetArrowItem>(up ? arrowUpPrefab : arrowDownPrefab, from, Quaternion.identity); 
		arrow.transform.parent = transform;
		// The arrow is parented under this view with z set to 0, so it sits on the HUD plane.
		arrow.transform.localPosition = arrow.transform.localPosition.Z(0);
		arrow.Move(to);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if(gameController != null) {
			gameController.ScoreCalculate.OnScoreChanged -= UpdateScore;
			if(gameController.ScoreCalculate is NinjaScoresCalculate)
				(gameController.ScoreCalculate as NinjaScoresCalculate).OnComboChanged -= OnComboChanged;
		}
	}
}
