/*
 * Fills one rank row with a localized uppercase name, the honor and gold counts, a sprite from
 * UI/Rank/Rank_<id> and a position label. It fades the row in after a delay that grows with id,
 * and gives the active row the selected info box sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RankListItem : MonoBehaviour {


	[SerializeField] private GameObject item;
	[SerializeField] private Text RankName;
	[SerializeField] private Text HonorCounter;
	[SerializeField] private Text Position;
	[SerializeField] private Text GoldVictoryTxt;
	[SerializeField] private Image RankImage;
	[SerializeField] private Image InfoBox;
	private string avatarPath = "UI/Rank/";
	private string cardinalator;

	public void add(int id, int honor, int gold, bool isActive=false)
    {
        
		RankName.text = I2.Loc.ScriptLocalization.Get("RankNames/Rank_" + id.ToString()).ToUpper ();
        HonorCounter.text = honor.ToString();
        GoldVictoryTxt.text = gold.ToString();
		RankImage.sprite = Resources.Load<Sprite> (avatarPath + "Rank_" + id.ToString ());
		// Staggers rows by id: id 1 waits about 0.067 s and id 6 waits 0.9 s.
		float fadeDelay = id / 6.0f - 0.1f;
		GetComponent<CanvasGroup> ().DOFade (1, 0.40f).SetDelay (fadeDelay);
		Position.text = I2.Loc.ScriptLocalization.RankNames.RankWord + " " + id.ToString ();
		if (isActive) {
			InfoBox.sprite = Resources.Load<Sprite> ("UI/RanksScreen/" + "ranks_infobox_selected");
		}
    }
}
