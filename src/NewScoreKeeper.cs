/*
 * Scores each shape of a level and turns the results into star thresholds. The constructor fills
 * in the caller's per-shape parameters (clamped slash count, slice quantum and guaranteed score)
 * and derives the three star scores from their average. AddSliceScore, AddBonusCaughtScore and
 * AddNinjaScoreFromExtraMoves then add into the entry at currentShapeIndex. Only
 * CurrentShapeFinished advances that index, and Reset sets it back to zero. The score property
 * averages all shapes, and each change reports that average through the callback passed to the
 * constructor. After EnableHistory, each cut pushes a snapshot of the current shape, so
 * RewindOneStepInHistory can undo cuts within that shape.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewScoreKeeper
{	

	private const float mainScoreMultiplier = 1f;

	/// <summary>
	/// Thresholds for one, two and three stars, in that order, compared against the averaged total
	/// in numStars.
	/// </summary>
	public int[] starScores = new int[3];

	private int _numShapes;

	private NewScore[] _scores;

	private ShapeScoreParameters[] _shapeParameters;

	private int currentShapeIndex;

	public delegate void OnScoreUpdate(NewScore score);

	private OnScoreUpdate onScoreUpdateFunc;

	public float debugRatio;

	private List<NewScore> scoreHistory;

	/// <summary>
	/// Set to the most recently constructed keeper.
	/// </summary>
	public static NewScoreKeeper current = null;

	/// <summary>
	/// The caller's array is kept, not copied, so targetSlashCount, sliceQuantum and
	/// guaranteedScore are written back into it. overrideBaseScore takes precedence over
	/// difficultyModifier, which takes precedence over the slash-count formula.
	/// </summary>
	public NewScoreKeeper(ShapeScoreParameters[] someShapeParameters, int levelNumber, int? overrideBaseScore, float? difficultyModifier, OnScoreUpdate onScoreUpdate, int minStars = 1)
	{		
		_shapeParameters = someShapeParameters;

		_numShapes = _shapeParameters.Length; 
		_scores = new NewScore[_numShapes];

		int totalGuaranteedScore = 0;

		for (int i=0; i<_numShapes; i++) {

			_scores[i].Reset();
			// Slash counts outside 5 to 7 are pulled into that range. So sliceCount is the slash count
			// plus one, or the slash count itself in ninja mode: 5 slashes give a quantum of 1/6,
			// or 0.2 in ninja mode.
			_shapeParameters[i].targetSlashCount = Mathf.Clamp(_shapeParameters[i].targetSlashCount, 5, 7);
			int slashes = _shapeParameters[i].targetSlashCount;
			float sliceCount = (slashes > 1) ? (slashes+1f) : slashes;
			if (_shapeParameters[i].isNinjaMode && sliceCount > 1) {
				sliceCount -= 1f;
			}
			_shapeParameters[i].sliceQuantum = (1f / sliceCount);

			int guaranteedScore = 0;
			if (overrideBaseScore.HasValue)
			{
				guaranteedScore = overrideBaseScore.Value;
			}
			else if (difficultyModifier.HasValue)
			{
				// Example: maxSliceScore 60000, quantum 0.2 and modifier 1.5 give (12000 + 3000) *
				// 1.5 = 22500.
				float? modifiedScore = (!(difficultyModifier.HasValue)) ? (float?)null : ((((_shapeParameters[i].maxSliceScore * _shapeParameters[i].sliceQuantum + 3000f) * difficultyModifier.GetValueOrDefault()))); 
				float? scaledScore = (!(modifiedScore.HasValue)) ? null : ((modifiedScore * 1f));
				guaranteedScore = (int)scaledScore.Value;
			}
			else
			{
				float slashMultiplier = 1f; 
				if (_shapeParameters[i].targetSlashCount > 5f)
				{
					slashMultiplier = 1f; 
				}
				else
				{
					slashMultiplier = 1.25f; 
				}
				// Example with the default maxSliceScore of 60000 and 5 non-ninja slashes: 60000 /
				// 6 * 1.25 + 3000 = 15500. With 6 slashes the multiplier is 1 and the result is
				// about 11571.
				guaranteedScore = (int)((_shapeParameters[i].maxSliceScore * _shapeParameters[i].sliceQuantum * slashMultiplier + 3000f) * 1f);
			}
			// minStars 2 and 3 raise the per-shape guarantee to 1.8 and 2 times the base value;
			// any other value leaves the field as it was. The star thresholds below still use the
			// unscaled value.
			if (minStars == 1)
			{
				_shapeParameters[i].guaranteedScore = guaranteedScore;
			}
			else if (minStars == 2)
			{
				_shapeParameters[i].guaranteedScore = (int)((float)guaranteedScore * 1.8f);
			}
			else if (minStars == 3)
			{	
				_shapeParameters[i].guaranteedScore = guaranteedScore * 2;
			}

			totalGuaranteedScore += guaranteedScore;
		}
		totalGuaranteedScore /= _numShapes;
		// Example: an average of 15500 gives thresholds of 15500, 27900 (90 percent of the third)
		// and 31000.
		starScores[0] = totalGuaranteedScore;
		starScores[2] = totalGuaranteedScore * 2;
		starScores[1] = (int)(((float)starScores[2]) * 0.9f);
		current = this;
		
		this.onScoreUpdateFunc = onScoreUpdate;
	}

	/// <summary>
	/// Sums all shape scores field by field, then divides by the shape count with rounding. Shapes
	/// not yet scored count as zero and pull the average down.
	/// </summary>
	public NewScore score
	{
		get
		{
			NewScore rVal = new NewScore();
			rVal.Reset();

			foreach (NewScore score in _scores)
			{
				rVal += score;
			}

			// divide by the number of scores
			rVal /= _numShapes;

			return rVal;
		}
	}

	private NewScore GetCurrentShapeScore() {
		return GetShapeScore(currentShapeIndex);
	}

	/// <summary>
	/// An out-of-range index logs an error and returns an all-zero score instead of throwing.
	/// </summary>
	public NewScore GetShapeScore(int shapeIndex) {
		if (shapeIndex < 0 || shapeIndex >= _numShapes)
		{
			Debug.LogError("GetCurrentShapeScore called with wrong currentShapeIndex: " + currentShapeIndex);
			NewScore rVal = new NewScore();
			rVal.Reset();
			return rVal;
		}
		return _scores[shapeIndex];
	}

	private ShapeScoreParameters GetCurrentShapeParams()
	{
		// Out of range returns default parameters, with a zero target percentage and a zero
		// guaranteed score.
		if (currentShapeIndex < 0 || currentShapeIndex >= _numShapes)
		{
			Debug.LogError("GetCurrentShapeParams called with wrong currentShapeIndex: " + currentShapeIndex);
			return new ShapeScoreParameters(); 
		}
		return _shapeParameters[currentShapeIndex];
	}

	/// <summary>
	/// Returns the stored array itself, so changes made through it affect later scoring.
	/// </summary>
	public ShapeScoreParameters[] shapeParameters
	{
		get
		{
			return this._shapeParameters;
		}
	}

	/// <summary>
	/// Trims the undo history back to its baseline, so a rewind can't write a snapshot of the
	/// finished shape into the next one.
	/// </summary>
	public void CurrentShapeFinished()
	{
		currentShapeIndex++;
		ResetScoreHistory();
	}

	/// <summary>
	/// Zeroes only the current shape and does not advance the index.
	/// </summary>
	public void CurrentShapeFailed()
	{
		// just set the current shape's score to zero
		_scores[currentShapeIndex].Reset();
		ResetScoreHistory();

		ScoreUpdated();
	}

	public void ReplaceScore(NewScore aScore, int index)
	{
		if (index < 0 || index >= this._scores.Length)
		{
			Debug.LogError("Replace score called with wrong index: " + index);
			return;
		}

		_scores[index] = aScore;

		ScoreUpdated();
	}

	/// <summary>
	/// Returns the highest threshold reached by the averaged total. With thresholds 15500, 27900
	/// and 31000, a total of 28000 gives 2.
	/// </summary>
	public int numStars
	{
		get
		{
			int numStars = 0;
			int currentScore = score.totalScore;
			for (int j=0; j<3; j++) {
				if (starScores[j] <= currentScore) {
					numStars = j+1;
				}
			}		
			return numStars;
		}
	}

	private void ScoreUpdated()
	{
		if (onScoreUpdateFunc != null)
		{
			onScoreUpdateFunc(score);
		}
	}

	/// <summary>
	/// Scores one cut of the current shape. lastCutPercent drives the slice and combo points. Once
	/// remainingPercentage is below targetPercentage, it also drives the last-slice score and the
	/// guaranteed floor.
	/// </summary>
	public void AddSliceScore(float remainingPercentage, float lastCutPercent, int combo)
	{
		if (currentShapeIndex < 0 || currentShapeIndex >= _numShapes)
		{
			Debug.LogError("AddSliceScore with incorrect currentShapeIndex!");
			return;
		}

		ShapeScoreParameters shapeParams = GetCurrentShapeParams();
		float targetPercentage = shapeParams.targetPercentage;

		// These local constants, not the shape's own sliceQuantum and maxSliceScore, set the slice
		// points below.
		float maxSliceBaseScore = 40000.0f;		// max is 40k
		float sliceQuantum = 0.2f;

		int guaranteedScore = _shapeParameters[currentShapeIndex].guaranteedScore;


		// straight scoring based on remaining percentage
		float remainingRatio = lastCutPercent / (1f - targetPercentage);		
		// The cut is measured against one minus the target: with a target of 0.2, a cut of 0.4
		// gives a ratio of 0.5.
		remainingRatio = Mathf.Clamp01(remainingRatio);
		float pointsBaseFloat;
		// Below a ratio of 0.25 the points grow with the square of the ratio, and above it they
		// grow linearly. Both branches give 2500 at 0.25, so there is no jump between them.
		if (remainingRatio < (sliceQuantum * 1.25f)) {
			pointsBaseFloat = remainingRatio * remainingRatio * maxSliceBaseScore;
		} else {
			pointsBaseFloat = (sliceQuantum * 1.25f) * remainingRatio * maxSliceBaseScore;
		}

		// Each full 0.2 of ratio beyond the first adds 800. Ratio 0.5 gives sliceNum 2 and an
		// extra 800, so the base becomes 5000 + 800 = 5800.
		int sliceNum = (int)Mathf.Floor(remainingRatio / sliceQuantum);

		if (sliceNum > 1) {
			int extra = (int)(4000f * sliceQuantum * (sliceNum-1));
			pointsBaseFloat += extra;
		}

		_scores[currentShapeIndex].sliceScore += (int)(pointsBaseFloat * mainScoreMultiplier);

		// Adds a share of the guaranteed score in proportion to the ratio, e.g. 0.5 * 15500 =
		// 7750.
		_scores[currentShapeIndex].sliceScore += (int)(remainingRatio * guaranteedScore);


		// combo
		if (lastCutPercent > 0.0025f)
		{
			// if the combo is greater than 0
			if (combo > 0)
			{
				// add the extra slice score if it was gained
				if (pointsBaseFloat > 0)
				{
					// Example: a base of 5800 with combo 2 adds 1160 here, and a cut of 0.4 adds
					// 0.4 / 0.0025 * 2 * 5 = 1600 of combo base.
					_scores[currentShapeIndex].comboExtraSliceScore += (int)(pointsBaseFloat * (0.1f * combo * mainScoreMultiplier));
				}
				// add the combo base score
				_scores[currentShapeIndex].comboBaseScore += (int)((lastCutPercent/0.0025f) * combo * 5f * mainScoreMultiplier);
			}

			// we also calculate the last slice score here that is based on the remaining percentage after the slice
			if (remainingPercentage < targetPercentage && remainingPercentage >= 0.0f && targetPercentage >= 0.0f && targetPercentage <= 1.0f)
			{
				float maxSliceScore = 4000.0f;
				float trueHalfTarget = targetPercentage * 0.5f;
				float trueRemaining = targetPercentage - remainingPercentage;

				float ratio = 1.0f;

				// Ending at or below half the target earns the full 4000. Between half and the
				// full target the ratio falls linearly, e.g. target 0.2 and remaining 0.15 give
				// 0.5.
				if (remainingPercentage <= trueHalfTarget) {
					ratio = 1.0f;
				} else {
					ratio = trueRemaining / (targetPercentage - trueHalfTarget);
				}

				// A large final cut adds its ratio above 0.2, so the example with a cut ratio of
				// 0.5 becomes 0.8, which is 3200 points.
				if (ratio < 1.0f && remainingRatio > sliceQuantum) {
					ratio += (remainingRatio - sliceQuantum);
				}

				ratio = Mathf.Clamp01(ratio);

				float pointsFlt = ratio * maxSliceScore; 

				// Assigned, not added, so only the latest qualifying cut counts.
				_scores[currentShapeIndex].lastSliceScore = (int)(pointsFlt * mainScoreMultiplier);
			}
		}			

		// if we're over the targetPercentage, make sure we get >= guaranteed score
		if (remainingPercentage < targetPercentage && _scores[currentShapeIndex].totalScore < guaranteedScore) {
			// Adds the shortfall to the last-slice part, which lifts the shape's total to exactly
			// 10 above the guaranteed score.
			_scores[currentShapeIndex].lastSliceScore += guaranteedScore - _scores[currentShapeIndex].totalScore + 10;
		}

		ScoreUpdated();
		// Pushed after the update, so the snapshot includes this cut's points. Catch and
		// extra-move points are never pushed on their own.
		PushScoreToHistory();
	}	

	// bonus score for falling pieces that were saved from the abyss
	public void AddBonusCaughtScore()
	{
		if (currentShapeIndex < 0 || currentShapeIndex >= _numShapes)
			return;

		// A flat 500 per caught piece, added to the current shape.
		float pointsBaseFloat = 500f; 
		_scores[currentShapeIndex].bonusCatchScore += (int)(pointsBaseFloat * mainScoreMultiplier);
		ScoreUpdated();
	}

	public void AddNinjaScoreFromExtraMoves(int totalMoves, int movesLeft) {
		// 10000 if all moves are left
		float extraMoveScore = 10000f * movesLeft / totalMoves;
		int extraMovePoints = (int)(extraMoveScore * mainScoreMultiplier);
		// Replaces any earlier value, so repeated calls don't stack; 3 of 10 moves left gives
		// 3000.
		_scores[currentShapeIndex].extraMoveScore = extraMovePoints;
		ScoreUpdated();
	}

	// ---- extra functions below

	void ResetScoreHistory()
	{
		// Keeps entry 0, the all-zero baseline added by EnableHistory.
		if (scoreHistory != null && scoreHistory.Count > 1)
		{
			scoreHistory.RemoveRange(1, scoreHistory.Count-1);
		}		
	}

	/// <summary>
	/// Zeroes every shape and goes back to the first one; a new array of structs starts with every
	/// field at zero.
	/// </summary>
	public void Reset()
	{
		currentShapeIndex = 0;
		_scores = new NewScore[_numShapes];
		ResetScoreHistory();
		ScoreUpdated();
	}

	/// <summary>
	/// History stays off until this is called. The first entry is an all-zero score, which is what
	/// rewinding the first cut of a shape falls back to.
	/// </summary>
	public void EnableHistory()
	{
		if (scoreHistory == null)
		{
			scoreHistory = new List<NewScore>(10);
			scoreHistory.Add(new NewScore());
		}
	}

	/// <summary>
	/// Needs at least two entries: it drops the newest snapshot and writes the one before it into
	/// the current shape, which also fires the update callback. Returns false when history is off
	/// or only the baseline is left.
	/// </summary>
	public bool RewindOneStepInHistory()
	{
		if (scoreHistory != null)
		{
			int count = scoreHistory.Count;
			if (count > 1)
			{
				NewScore previousScore = scoreHistory[count-2];
				scoreHistory.RemoveAt(count-1);
				ReplaceScore(previousScore, currentShapeIndex);
				return true;
			}
		}
		return false;
	}

	private void PushScoreToHistory()
	{
		if (scoreHistory != null)
		{
			// NewScore is a struct, so the list stores a copy that later cuts don't change.
			scoreHistory.Add(GetCurrentShapeScore());
		}
	}

	public override string ToString()
	{
		NewScore score = this.score;
		// The last-slice part is printed under the label extraPercentScore.
		return string.Format("sliceScore: {0}, comboExtraSliceScore: {1}, comboBaseScore: {2}, bonusCatchScore: {3}, extraPercentScore: {4}, extraMoveScore: {5}. totalScore: {6}",
			score.sliceScore, score.comboExtraSliceScore, score.comboBaseScore, score.bonusCatchScore, score.lastSliceScore, score.extraMoveScore, score.totalScore);
	}


	/// <summary>
	/// Per-shape score split by source. It is a value type, so assignments and history entries are
	/// independent copies.
	/// </summary>
	public struct NewScore
	{
		public int sliceScore;
		public int comboExtraSliceScore;
		public int comboBaseScore;
		public int bonusCatchScore;
		public int lastSliceScore;
		public int extraMoveScore;

		public void Reset()
		{
			sliceScore = 0;
			comboExtraSliceScore = 0;
			comboBaseScore = 0;
			bonusCatchScore = 0;
			lastSliceScore = 0;
			extraMoveScore = 0;
		}

		public static NewScore operator +(NewScore n1, NewScore n2)
		{
			return new NewScore()
			{
				sliceScore = n1.sliceScore + n2.sliceScore,
				comboExtraSliceScore = n1.comboExtraSliceScore + n2.comboExtraSliceScore,
				comboBaseScore = n1.comboBaseScore + n2.comboBaseScore,
				bonusCatchScore = n1.bonusCatchScore + n2.bonusCatchScore,
				lastSliceScore = n1.lastSliceScore + n2.lastSliceScore,
				extraMoveScore = n1.extraMoveScore + n2.extraMoveScore
			};
		}

		public static NewScore operator /(NewScore n1, int divider)
		{
			NewScore newScore = new NewScore();

			// Adds divider / 2 before integer division: with divider 2, 7 gives 4; with
			// divider 3, 10 gives 3 and 11 gives 4.
			int halfDivider = divider / 2;
			newScore.sliceScore = (n1.sliceScore + halfDivider) / divider;
			newScore.comboExtraSliceScore = (n1.comboExtraSliceScore + halfDivider) /divider;
			newScore.comboBaseScore = (n1.comboBaseScore + halfDivider) /divider;
			newScore.bonusCatchScore = (n1.bonusCatchScore + halfDivider) /divider;
			newScore.lastSliceScore = (n1.lastSliceScore + halfDivider) /divider;
			newScore.extraMoveScore = (n1.extraMoveScore + halfDivider) /divider;

			return newScore;
		}

		public int comboScore {
			get {
				return comboExtraSliceScore + comboBaseScore;
			}
		}

		public int totalScore
		{
			get
			{
				// The sum that the star thresholds and the guaranteed-score check in AddSliceScore
				// compare against.
				return sliceScore + comboBaseScore + comboExtraSliceScore + bonusCatchScore + lastSliceScore + extraMoveScore;
			}
		}
	}

	/// <summary>
	/// Scoring inputs for one shape; the keeper's constructor overwrites targetSlashCount,
	/// sliceQuantum and guaranteedScore.
	/// </summary>
	public struct ShapeScoreParameters
	{
		public bool isNinjaMode;
		public int targetSlashCount;
		public float targetPercentage;
		public float sliceQuantum;
		public float maxSliceScore;
		public int guaranteedScore;

		public ShapeScoreParameters(bool anIsNinjaMode, int aTargetSlashCount, float aTargetPercentage)
		{
			isNinjaMode = anIsNinjaMode;
			targetSlashCount = aTargetSlashCount;
			targetPercentage = aTargetPercentage;
			sliceQuantum = 0.2f; // 20 percent of total area per each slice cut
			// Default value that feeds both guaranteed-score formulas in the keeper's constructor.
			maxSliceScore = 60000f;
			guaranteedScore = 0;
		}
	}
}
