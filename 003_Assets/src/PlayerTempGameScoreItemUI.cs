/*
 * Fills one results row from a PlayerGameScoreModel: the rank, a portrait loaded from Resources by
 * path, the name, level, lives, arrivals, rescues and score.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerTempGameScoreItemUI : MonoBehaviour
{
	public void UpdateShow(int rank, PlayerGameScoreModel model)
	{
		this.rankText.text = rank.ToString();
		// Odd ranks enable the extra image, so ranks 1 and 3 show it and rank 2 does not, which
		// alternates the rows.
		if (rank % 2 == 1)
		{
			this.otherImage.enabled = true;
		}
		else
		{
			this.otherImage.enabled = false;
		}
		this.headPortraitImage.sprite = Resources.Load<Sprite>(model.portraitPath);
		this.playerNameText.text = model.playerName;
		this.levelText.text = "Lv." + model.level.ToString();
		this.lifeText.text = model.leftLifes.ToString();
		this.FirstArriveText.text = model.firstArriveCount.ToString();
		this.ArriveCountText.text = model.arriveCount.ToString();
		this.RescueCountText.text = model.rescureCount.ToString();
		// A score of 120 shows as "+120", and with a bonus of 30 as "+120(+30)".
		if (model.extraScore == 0)
		{
			this.scoreText.text = "+" + model.gameScore;
		}
		else
		{
			this.scoreText.text = string.Concat(new object[]
			{
				"+",
				model.gameScore,
				"(+",
				model.extraScore,
				")"
			});
		}
	}

	public Text rankText;

	public Image headPortraitImage;

	public Text playerNameText;

	public Text levelText;

	public Text FirstArriveText;

	public Text ArriveCountText;

	public Text RescueCountText;

	public Text scoreText;

	public Text lifeText;

	public Image otherImage;
}
