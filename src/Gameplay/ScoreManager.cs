/*
 * Keeps the running score across rounds and adds each round's points when a heist starts.
 */
using MaskGame.Core;

namespace MaskGame.Gameplay
{
    public static class ScoreManager
    {
        private const float Perfect_Mask_Points = 1000;
        private const float Points_Per_Second_Left = 17f;
        private const float Point_Factor_Per_Round = 1.1f;
        private const float Penalty_Points_For_Mask_Stats = 1;

        public static event System.Action<float> OnScoreChanged;

        private static float _currentScore;
        private static float _lastPointsAdded;

        public static float GetScore()
        {
            return _currentScore;
        }

        public static float GetLastPointsAdded()
        {
            return _lastPointsAdded;
        }

        public static void ResetScore()
        {
            _currentScore = 0;
            _lastPointsAdded = 0;
            OnScoreChanged?.Invoke(_currentScore);
        }

        /// <summary>
        /// Points are 1000 per mask suited to the heist type plus 17 per second left, multiplied by
        /// 1.1^(round - 1). A stat penalty of weight + 2 × conspicuousness is then subtracted,
        /// capped at half the points. Example: two suited masks, 20 s left, round 2, weights
        /// summing to 6 and conspicuousness to 5 give (2000 + 340) × 1.1 = 2574; the penalty is
        /// min(16, 1287) = 16, so 2558 are added.
        /// </summary>
        public static void AddScore(float timeLeft, MaskInventory maskInventory, HeistData heist, int round)
        {
            _lastPointsAdded = 0;
            int weightSum = 0, conspicuousnessSum = 0;
            // Reads slots 0-2 and dereferences each, so it expects a full three-mask inventory,
            // which Heist requires before it can start.
            for (int i = 0; i < 3; i++)
            {
                var mask = maskInventory.GetMask(i);
                weightSum += mask.Weight;
                conspicuousnessSum += mask.Conspicuousness;
                if (mask.MaskType.IsOptimalForHeist(heist.HeistType))
                {
                    _lastPointsAdded += Perfect_Mask_Points;
                }
            }
            _lastPointsAdded += timeLeft * Points_Per_Second_Left;

            float roundFactor = System.MathF.Pow(Point_Factor_Per_Round, round - 1);
            _lastPointsAdded *= roundFactor;

            float maskStatsPenlaty = (weightSum + 2 * conspicuousnessSum) * Penalty_Points_For_Mask_Stats;
            // Because of the cap, high mask stats can cost at most half of the round's points.
            _lastPointsAdded -= System.MathF.Min(maskStatsPenlaty, _lastPointsAdded / 2);

            _currentScore += _lastPointsAdded;
            OnScoreChanged?.Invoke(_currentScore);
        }
    }
}
