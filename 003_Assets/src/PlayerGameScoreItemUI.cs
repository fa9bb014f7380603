/*
 * Fills one row of the end-of-game score table from a PlayerGameScoreModel and animates experience
 * gain for the local player's row. UpdateShow writes rank, portrait, name, level, score, reward
 * icons and counts, and shows experience only when online. Only the local row, and only when the
 * game was not lost, starts AddScoreWithAnimation. That coroutine feeds the shared slider on
 * GameScoreFormPanel one point per frame, rolls levels over and pauses half a second on each
 * level-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerGameScoreItemUI : MonoBehaviour
{
    public Text randText;
    public Image headPortraitImage;
    public Text playerNameText;
    public Text levelText;
    public Text scoreText;
    public Text expText;
    public Text firstArriveCount;
    public Text arriveCount;
    public Text rescueCount;


    public Image fastReward;
    public Image rescueReward;

    public Image otherImage;

    bool isLocal = false;

    bool isAddExpAnimation = false;
    public void UpdateShow(int rank, PlayerGameScoreModel model)
    {
        isLocal = false;

        // A row is local only when a self player exists and its connection id matches this
        // client's.
        if (GameManager.instance.selfPlayer != null && model.connectionId == CAGameLobbyManager.instance.realConnectionId)
        {
            isLocal = true;
        }

        // Odd ranks show the alternating background image, e.g. ranks 1 and 3 but not 2.
        if (rank % 2 == 1)
        {
            otherImage.enabled = true;
        }
        else
        {
            otherImage.enabled = false;
        }

        randText.text = rank.ToString();
        headPortraitImage.sprite = Resources.Load<Sprite>(model.portraitPath);
        playerNameText.text = model.playerName;
        levelText.text = "Lv." + model.level;
        scoreText.text = "+" + model.gameScore;
        foreach (var item in model.rewardList)
        {
            if (item.Equals(GameConfig.FAST_REWARD_STRING))
            {
                fastReward.enabled = true; 
            }
            else if (item.Equals(GameConfig.RESCUE_REWARD_STRING))
            {
                rescueReward.enabled = true; 
            }
        }
        firstArriveCount.text = model.firstArriveCount.ToString();
        arriveCount.text = model.arriveCount.ToString();
        rescueCount.text = model.rescureCount.ToString();
        expText.text = "-/-";
        if (!GameConfig.enableOnline)
        {
            return;
        }

        expText.text = "+ " + model.mapExp;
        if (!isLocal)
        {
            return;
        }

        // isAddExpAnimation keeps a second UpdateShow from starting another animation while one
        // runs; the slider first shows levelScore as a fraction of the current level's
        // requirement.
        if (GameManager.instance.currentGameState != GameManager.GamingState.GameLost && !isAddExpAnimation)
        {
            GameScoreFormPanel.instance.expSliderHelper.SetDefaultValue(((float)model.levelScore) / (float)GameConfig.GetNextLevelNeedExp(model.level));
            // 播放加本次经验值的动画
            isAddExpAnimation = true;
            StartCoroutine(AddScoreWithAnimation(model, model.mapExp));
        }
    }

    IEnumerator AddScoreWithAnimation(PlayerGameScoreModel model, int addCount)
    {
        GameScoreFormPanel.instance.expSliderHelper.SetStartAddExp(addCount);

        int speed = 1;
        while (addCount > 0)
        {
            if (model.level >= 999)
            {
                addCount = 0;
                // yield break ends the coroutine here, so UpdateFromServer, SetEnd and the flag
                // reset below don't run.
                yield break;
            }

            // Each step adds speed (1) points, or the remainder on the last step, and waits a
            // frame, so 5 exp takes 5 frames.
            if (addCount > speed)
            {
                addCount -= speed;
            }
            else
            {
                speed = addCount;
                addCount = 0;
            }

            model.levelScore += speed;

            int needExp = GameConfig.GetNextLevelNeedExp(model.level);
            GameScoreFormPanel.instance.expSliderHelper.ChangeValue(((float)model.levelScore) / (float)needExp);

            // Overflow carries into the next level; e.g. levelScore 98 plus 1 with needExp 99
            // becomes 0 at level + 1.
            if (model.levelScore >= needExp)
            {
                model.levelScore -= needExp;
                model.level++;
                if (model.level == 15)
                {
                    // check achievement : LV15
                    SteamConnector.UnlockAchievement(Achievement.ACH_TRAINING_COMPLETE);
                }
                else if (model.level == 50)
                {
                    // check achievement : LV50
                    SteamConnector.UnlockAchievement(Achievement.ACH_OLD_DRIVER);
                }
                Text tempText = GameScoreFormPanel.instance.expSliderHelper.ToAnimationLvText;
                if (tempText)
                {
                    tempText.text = "Lv." + model.level;
                    // Tweens the level text's font size from half back to full with an elastic
                    // ease.
                    DOTween.To(() => tempText.fontSize / 2, x => tempText.fontSize = x, tempText.fontSize, 0.5f).SetAutoKill().SetEase(Ease.OutElastic);
                }

                yield return new WaitForSeconds(0.5f);
            }
            yield return null;
        }

        UserInfoManager.instance.UpdateFromServer();

        if (isLocal)
        {
            GameScoreFormPanel.instance.expSliderHelper.SetEnd();
        }

        isAddExpAnimation = false;
    }

}
