/*
 * Sets up the hero panel. Init shows the name and initializes a spell button for each nonzero
 * spell id, using that spell's usage count and level-based info. It then loads the hero's face
 * animations, which the Play methods select by name. Update re-enables the spell buttons every
 * frame while the stage allows casting.
 */
using UnityEngine;

public class HeroDisplay : MonoBehaviour
{
	public exSprite spFace;
	public exSpriteAnimation faceAnim;
	public exSpriteFont txtName;
	public SpellBtn[] spells;

	private float globalCooldown;

	private void Start()
	{
		PlayIdle();
	}

	public void Init(HeroEntry _entry)
	{
		// 名前表示
		HeroEntry entry = _entry;
		txtName.text = entry.heroName;

		// スペルアイコン
		HeroInfo heroInfo = GameStage.inst.heroInfo;
		if(heroInfo != null) {
			int id = 0;
			int amount = 0;
			SpellInfo spellInfo = null;

			// ユニットテスト時は各スペルの使用回数を5にする
			if(Game.isUnitTest) {
				for(int i=1; i<6; ++i) {
					Game.playerProfile.spellUsage[i] = 5;
				}
			}

			// The slot index i pairs entry.spells with the spells buttons, so a slot with id zero
			// leaves its button uninitialized.
			for(int i=0; i<entry.spells.Length; i++) {
				id = (int)entry.spells[i];
				if(id > 0) {
					// スペル使用回数を取得
					amount = Game.playerProfile.spellUsage[id];

					// スペル情報を取得 (レベルinfo準拠)
					spellInfo = Game.GetSpellInfo(id, Game.playerProfile.spellLevels[id]);

					// 初期化
					spells[i].Init(spellInfo, amount, this);
				}
			}
			
			// スペル用にアニメーション読み込み
			for(int i=0; i<heroInfo.faceAnim.Length; ++i) {
				faceAnim.AddAnimation(heroInfo.faceAnim[i]);
			}
		}
	}

	// アニメーション
	public void PlayIdle()
	{
		faceAnim.Play("idle");
	}

	public void PlayScore()
	{
		faceAnim.Play("score");
	}

	public void PlayShout()
	{
		faceAnim.Play("shout");
	}

	public void PlayTear()
	{
		faceAnim.Play("tear");
	}

	// スペルボタン操作
	public void DisableSpells()
	{
		// These loops touch exactly three buttons, so spells must hold at least three entries.
		for(int i=0; i<3; ++i) {
			spells[i].EnableSpell(false);
		}
	}

	public void EnableSpells()
	{
		for(int i=0; i<3; ++i) {
			spells[i].EnableSpell(true);
		}
	}

	// スペルをキャスト可能なら、入力可能に。
	public void Update()
	{
		if(GameStage.inst.canCastSpell) {
			EnableSpells();
		}
	}
}
