/*
 * Serializable value record for one leaderboard entry; sorting orders it by score ascending and
 * ignores rank and the local-user flag.
 */
using System;

[Serializable]
public struct LeaderboardScoreVO : IComparable<LeaderboardScoreVO> {
    public int _score;
    public int _rank;
    public string _screenName;
    public bool _isLocalUser;

    public LeaderboardScoreVO(int score, int rank, string screenName, bool isLocalUser = false) {
        _score = score;
        _rank = rank;
        _screenName = screenName;
        _isLocalUser = isLocalUser;
    }

    public int CompareTo(LeaderboardScoreVO other) {
        int compareResult = _score.CompareTo(other._score);
        // Equal scores fall back to culture-sensitive screen-name order, so 50 "Ann" sorts before
        // 50 "Bob".
        if (compareResult == 0) {
            compareResult = _screenName.CompareTo(other._screenName);
        }
        return compareResult;
    }
}
