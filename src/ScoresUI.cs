/*
 * Keeps the scores and bout winners for each bout, for both the local player and the rival, and
 * mirrors them on the score texts and four round-win icons. _scores holds one entry per bout, and
 * _currentBout indexes the last one added, starting at -1. InitNewBoutScores must therefore run
 * before the setters and current-bout getters do anything; while the index is out of range they do
 * nothing or return 0. Won-bout counts include only the bouts before the current one, and
 * SetVisualBoutsScores turns those counts into the round icons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using welvalin.util;

[System.Serializable]
public class ScoresUI
{
    [SerializeField] private Text scorePlayerTXT;
    [SerializeField] private Text scoreRivalTXT;

    [SerializeField] private Image round1Player;
    [SerializeField] private Image round2Player;

    [SerializeField] private Image round1Rival;
    [SerializeField] private Image round2Rival;

    private List<ScoreClient> _scores = new List<ScoreClient>();
    private int _currentBout = -1;

    private Sprite[] _roundDefaultSprites;
    private Color[] _roundDefaultColors;

    /// <summary>
    /// Holds one bout's record. userWonBout and rivalWonBout are 1 for a win and 0 otherwise, and
    /// both are 1 after a tie.
    /// </summary>
    class ScoreClient
    {
        public int scorePlayer;
        public int scoreRival;
        public int userWonBout;
        public int rivalWonBout;
    }

    public void InitNewBoutScores()
    {
        ScoreClient scoreClient = new ScoreClient();
        _scores.Add(scoreClient);
        // The index moves to the entry just added, so after n calls from a reset it is n-1.
        _currentBout++;
    }

    public void Destroy()
    {
        _scores.Clear();
        _scores = null;
        scoreRivalTXT = null;
        scorePlayerTXT = null;
    }

    public void ResetForNewGame()
    {
        _scores.Clear();
        _currentBout = -1;
        scorePlayerTXT.text = "0";
        scoreRivalTXT.text = "0";
    }

    /// <summary>
    /// The score texts return to 0, and the round icons are redrawn from the bouts already
    /// finished.
    /// </summary>
    public void ResetVisualScoresForNewBout()
    {
        scorePlayerTXT.text = "0";
        scoreRivalTXT.text = "0";
        SetVisualBoutsScores();

        scorePlayerTXT.GetComponent<NumsAnimator>().ResetColours();
        scoreRivalTXT.GetComponent<NumsAnimator>().ResetColours();
    }

    /// <summary>
    /// Value must be 1 or 0.
    /// </summary>
    public void SetBoutWinner(int value, E_PlayerType playerType)
    {

        // A winner is recorded only for an existing current bout. Setting one side clears the
        // other, so a later call replaces an earlier winner or tie.
        if (_currentBout > -1 && _currentBout < _scores.Count)
        {
            if (playerType == E_PlayerType.LOCAL)
            {
                _scores[_currentBout].userWonBout = value;
                _scores[_currentBout].rivalWonBout = 0;
            }
            else if (playerType == E_PlayerType.RIVAL)
            {
                _scores[_currentBout].rivalWonBout = value;
                _scores[_currentBout].userWonBout = 0;
            }
        }
    }

    /// <summary>
    /// Builds the state of a match tied at one bout each: bout 0 is won by the local player, bout 1
    /// by the rival, and bout 2 is opened as current. The visuals then count bouts 0 and 1 and show
    /// one win icon per side.
    /// </summary>
    public void SetCurrentBoutsScoreOneOne()
    {

        InitNewBoutScores();
        SetBoutWinner(1, E_PlayerType.LOCAL);

        InitNewBoutScores();
        SetBoutWinner(1, E_PlayerType.RIVAL);

        InitNewBoutScores();
        ResetVisualScoresForNewBout();

    }

    public void SetBoutTie()
    {
        if (_currentBout > -1 && _currentBout < _scores.Count)
        {
            _scores[_currentBout].userWonBout = 1;
            _scores[_currentBout].rivalWonBout = 1;
        }
    }

    public int GetLocalWonBouts()
    {
        int value = 0;

        if (_currentBout > -1)
        {
            // Only indices below _currentBout are counted, so the bout in progress is left out.
            // With _currentBout at 2 and bout 0 won by the player, the result is 1. A tied bout
            // counts for both sides.
            for (int i = 0; i < _currentBout; i++)
            {
                if (_scores[i].userWonBout == 1)
                {
                    value++;
                }
            }

        }

        return value;
    }

    public int GetRivalWonBouts()
    {
        int value = 0;

        if (_currentBout > -1)
        {
            for (int i = 0; i < _currentBout; i++)
            {
                if (_scores[i].rivalWonBout == 1)
                {
                    value++;
                }
            }

        }

        return value;
    }

    /// <summary>
    /// Asumimos por el momento 1 y 2 como ronda 1 o 2.
    /// </summary>
    private void SetVisualBoutsScores()
    {
        string spritesPath = "UI/resultingNew/hexagon_win";
        Color32 color = new Color32(255, 255, 255, 255);

        int wonLocalBouts = GetLocalWonBouts();
        int wonRivalBouts = GetRivalWonBouts();

        Image[] roundIcons = { round1Player, round2Player, round1Rival, round2Rival };
        // The icons' original sprites and colors are captured on the first call only and restored
        // on every call. This way, wins cleared by a reset disappear before the win sprite is
        // drawn again.
        if (_roundDefaultSprites == null)
        {
            _roundDefaultSprites = new Sprite[roundIcons.Length];
            _roundDefaultColors = new Color[roundIcons.Length];
            for (int i = 0; i < roundIcons.Length; i++)
            {
                _roundDefaultSprites[i] = roundIcons[i].sprite;
                _roundDefaultColors[i] = roundIcons[i].color;
            }
        }
        for (int i = 0; i < roundIcons.Length; i++)
        {
            roundIcons[i].sprite = _roundDefaultSprites[i];
            roundIcons[i].color = _roundDefaultColors[i];
        }

        // One win fills the first icon and two wins fill both. Any other count leaves the defaults
        // in place.
        if (wonLocalBouts == 1)
        {
            round1Player.sprite = Resources.Load<Sprite>(spritesPath);
            round1Player.color = color;
        }
        else if (wonLocalBouts == 2)
        {
            round1Player.sprite = Resources.Load<Sprite>(spritesPath);
            round2Player.sprite = Resources.Load<Sprite>(spritesPath);
            round1Player.color = color;
            round2Player.color = color;
        }
        if (wonRivalBouts == 1)
        {
            round1Rival.sprite = Resources.Load<Sprite>(spritesPath);
            round1Rival.color = color;
        }
        else if (wonRivalBouts == 2)
        {
            round1Rival.sprite = Resources.Load<Sprite>(spritesPath);
            round2Rival.sprite = Resources.Load<Sprite>(spritesPath);
            round1Rival.color = color;
            round2Rival.color = color;
        }
    }

    public int GetCurrentBout()
    {
        return _currentBout;
    }
    public int GetCurrentBoutLocalWinner()
    {
        if (_currentBout > -1 && _currentBout < _scores.Count)
        {
            return _scores[_currentBout].userWonBout;
        }
        return 0;
    }
    public int GetCurrentBoutRivalWinner()
    {
        if (_currentBout > -1 && _currentBout < _scores.Count)
        {
            return _scores[_currentBout].rivalWonBout;
        }
        return 0;
    }
    public void SetScorePlayer(int value)
    {
        if (_currentBout > -1 && _currentBout < _scores.Count)
        {
            _scores[_currentBout].scorePlayer = value;
            scorePlayerTXT.GetComponent<NumsAnimator>().setBoardCount(_scores[_currentBout].scorePlayer);
        }
    }
    public void SetScoreRival(int value)
    {
        if (_currentBout > -1 && _currentBout < _scores.Count)
        {
            _scores[_currentBout].scoreRival = value;
            scoreRivalTXT.GetComponent<NumsAnimator>().setBoardCount(_scores[_currentBout].scoreRival);
        }
    }
    public int GetCurrentPlayerScore()
    {
        if (_currentBout > -1 && _currentBout < _scores.Count)
        {
            return _scores[_currentBout].scorePlayer;
        }
        return 0;
    }
    public int GetCurrentRivalScore()
    {
        if (_currentBout > -1 && _currentBout < _scores.Count)
        {
            return _scores[_currentBout].scoreRival;
        }
        return 0;
    }
    /// <summary>
    /// Any bout can be read, not just the current one. An index outside the list returns 0.
    /// </summary>
    public int GetPlayerScoreForBout(int bout)
    {
        if (bout > -1 && bout < _scores.Count)
        {
            return _scores[bout].scorePlayer;
        }
        return 0;
    }
    public int GetRivalScoreForBout(int bout)
    {
        if (bout > -1 && bout < _scores.Count)
        {
            return _scores[bout].scoreRival;
        }
        return 0;
    }
    /// <summary>
    /// Sums every stored bout, including the one in progress, unlike the won-bout counts.
    /// </summary>
    public int GetPlayerTotalScore()
    {
        int value = 0;
        for (int i = 0; i < _scores.Count; i++)
        {
            value += _scores[i].scorePlayer;
        }
        return value;
    }
    public int GetRivalTotalScore()
    {
        int value = 0;
        for (int i = 0; i < _scores.Count; i++)
        {
            value += _scores[i].scoreRival;
        }
        return value;
    }
}
