/*
 * Tracks progress on one stage goal, whose type may be time, monster, item, coin or alive, and
 * turns that progress into a grade and reward. Two counters run side by side. _currentCount drives
 * the grade and stops at completion, while _currentLogicCount keeps counting every matching event,
 * is recorded on the hero and is sent to the hero-points callback. The constructor first turns
 * condition weights into concrete thresholds from the stage's entity counts. Game then feeds in
 * kills, pickups and remaining time, and each change calls the callbacks set through
 * setFuncUpdateGoalStatus.
 */
using System;
using UnityEngine;

namespace logic
{
	public class Goal
    {
        public delegate void FuncUpdateGoalStatus();
        public delegate void FuncUpdateVSPoints(int points);

		private Stage _stage;
		private level.StageConfig.Goal _goal;

		private int _currentTargetIndex;
		private int _currentCount;
		private int _currentLogicCount;
		private bool _isCompleted;
        private bool _isCompletedLogically;

        private FuncUpdateGoalStatus _funcUpdateGoalStatus;
        private FuncUpdateVSPoints _funcUpdateOtherHeroPoints;
        private FuncUpdateVSPoints _funcUpdateHeroPoints;
        
		public Goal (level.StageConfig.Goal goal, Stage stage)
		{
			_stage = stage;

			_goal = goal;
			// Thresholds must be computed before the time branch reads the last condition's count.
			countGoalConditions(stage);

			// A time goal starts completed at the top index; notifyRemainedTime then lowers it as
			// time runs out.
			if (_goal.type == "time")
			{
				_currentTargetIndex = _goal.conditions.Count - 1;
				_currentCount = _goal.conditions[_currentTargetIndex].count;
				_isCompleted = true;
			}
			else
			{
				_currentTargetIndex = 0;
				_currentCount = 0;
				_isCompleted = false;
			}

			_currentLogicCount = 0;
            _isCompletedLogically = false;

            _funcUpdateGoalStatus = null;
            _funcUpdateHeroPoints = null;
            _funcUpdateOtherHeroPoints = null;
		}

        public void setFuncUpdateGoalStatus(
            FuncUpdateGoalStatus funcUpdateGoalStatus,
            FuncUpdateVSPoints funcUpdateHeroPoints,
            FuncUpdateVSPoints funcUpdateOtherHeroPoints)
        {
            _funcUpdateGoalStatus = funcUpdateGoalStatus;
            _funcUpdateHeroPoints = funcUpdateHeroPoints;
            _funcUpdateOtherHeroPoints = funcUpdateOtherHeroPoints;
        }

        public void update(uint seq)
        {
        }

        public level.StageConfig.Goal getGoal()
        {
            return _goal;
        }

		public int getCurrentCount()
		{
			return _currentCount;
		}

		public int getCurrentLogicCount()
		{
			return _currentLogicCount;
		}

		public int getCurrentIndex()
		{
			return _currentTargetIndex;
		}

        public void notifyOtherHeroPoints(int points)
        {
            if (_funcUpdateOtherHeroPoints != null)
            {
                _funcUpdateOtherHeroPoints(points);
            }
        }

        /// <summary>
        /// Ignored unless the goal type is time. No time left drops the index to 0; otherwise the
        /// index follows the remaining time.
        /// </summary>
        public void notifyRemainedTime(int remainedMS)
        {
            if (_goal.type != "time")
            {
                return;
            }

            _currentCount = remainedMS;

            if (_currentCount <= 0)
            {
                _currentCount = 0;
                _currentTargetIndex = 0;
            }
            else
            {
                refreshCurrentIndexForTime();
            }

            if (_funcUpdateGoalStatus != null)
            {
                _funcUpdateGoalStatus();
            }

        }

        /// <summary>
        /// Reads conditions 0 to 2, so a time goal needs at least three; only reaching
        /// conditions[2] marks it completed.
        /// </summary>
        private void refreshCurrentIndexForTime()
        {
            _isCompleted = false;

            if (_currentCount >= _goal.conditions[2].count)
            {
                _currentTargetIndex = 2;
                _isCompleted = true;
            }
            else if (_currentCount >= _goal.conditions[1].count)
            {
                _currentTargetIndex = 2;
            }
            else if (_currentCount >= _goal.conditions[0].count)
            {
                _currentTargetIndex = 1;
            }
            else
            {
                _currentTargetIndex = 0;
            }
        }

        /// <summary>
        /// Kills of SlimeOLV count as slime, matching countGoalConditions. The logical count keeps
        /// rising after completion, while the graded count stops.
        /// </summary>
        public void killMonster(string name, int count = 1)
		{
			if (_goal.type != "monster")
			{
				return;
			}

            if (name == "SlimeOLV")
            {
                name = "slime";
            }

			if (name != _goal.targetName)
			{
				return;
			}

			_currentLogicCount += count;
			_stage.Hero.recordPoint(_currentLogicCount);

            if (_funcUpdateHeroPoints != null)
            {
                _funcUpdateHeroPoints(_currentLogicCount);
            }

			if (_isCompleted)
			{
				return;
			}
			
			_currentCount += count;
			refreshCurrentIndex();

            if (_funcUpdateGoalStatus != null)
            {
                _funcUpdateGoalStatus();
            }
		}

		/// <summary>
		/// Returns true while the target is still logically unmet; after that point the count and
		/// callback still run, but the result becomes false.
		/// </summary>
		public bool isTargetItemAndObtainLogically(string name, int count = 1)
		{
			if (_goal.type == "item")
			{
				if (name != _goal.targetName)
				{
					return false;
				}
			}
			else if (_goal.type == "coin")
			{
				if (name != "coin")
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			
			_currentLogicCount += count;
			_stage.Hero.recordPoint(_currentLogicCount);
            
            if (_funcUpdateHeroPoints != null)
            {
                _funcUpdateHeroPoints(_currentLogicCount);
            }

			if (_isCompletedLogically)
			{
				return false;
			}

			int targetCount = _goal.conditions[_goal.conditions.Count-1].count;
			if (_currentLogicCount >= targetCount)
			{
				_isCompletedLogically = true;
			}

			return true;
		}

		/// <summary>
		/// Graded counterpart: refuses once completed or when the name does not match the goal.
		/// </summary>
		public bool obtainItem(string name, int count = 1)
		{
			if (_isCompleted)
			{
				return false;
			}

			if (_goal.type == "item")
			{
				if (name != _goal.targetName)
				{
					return false;
				}

				_currentCount += count;
			}
			else if (_goal.type == "coin")
			{
				if (name == "coin")
				{
					_currentCount += count;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}

			refreshCurrentIndex();

            if (_funcUpdateGoalStatus != null)
            {
                _funcUpdateGoalStatus();
            }

			return true;
		}
		
		public bool isCompleted()
		{
			return _isCompleted;
		}

		/// <summary>
		/// A completed goal returns the maximum grade; otherwise the grade is the index of the next
		/// unmet threshold.
		/// </summary>
		public int getGrade()
		{
			if (_isCompleted)
			{
                return Common.stageMissionMaxGrade;
			}

			return _currentTargetIndex;
		}

		/// <summary>
		/// Grade g maps to rewards[g - 1]; grade 0 earns nothing.
		/// </summary>
		public int getReward()
		{
			int grade = getGrade();

			if (grade == 0)
			{
				return 0;
			}

			int rewardIndex = grade - 1;
			return _goal.rewards[rewardIndex];
		}

		/// <summary>
		/// Advances past every threshold already met. With thresholds 3, 6, 9 and a count of 7,
		/// index 0 moves to 1, then to 2, and stops because 7 &lt; 9. Meeting the last threshold
		/// sets completion instead.
		/// </summary>
		private void refreshCurrentIndex()
		{
			int nextTarget = _goal.conditions[_currentTargetIndex].count;
			
			if (_currentCount >= nextTarget)
			{
				if (_currentTargetIndex+1 >= _goal.conditions.Count)
				{
					_isCompleted = true;
				}
				else
				{
					++_currentTargetIndex;
					refreshCurrentIndex();
				}
			}
		}
		
		private void countGoalConditions(Stage stage)
		{
			if (_goal.type == "alive" ||  _goal.type == "time")
			{
				return;
			}
			
			float det = 0;
			float undet = 0;

			if (_goal.type == "item")
			{
				det = stage.EntityManager.getDeterminedItemCount(_goal.targetName);
				undet = stage.EntityManager.getUndeterminedItemCount(_goal.targetName);
			}
			else if (_goal.type == "monster")
			{
				det = stage.EntityManager.getDeterminedMonsterCount(_goal.targetName);
				if (_goal.targetName == "slime")
				{
					det += stage.EntityManager.getDeterminedMonsterCount("SlimeOLV");
				}
			}
			else if (_goal.type == "coin")
			{
				det = stage.EntityManager.getDeterminedItemCount("coin");
				undet = stage.EntityManager.getUndeterminedItemCount("coin");
			}

			for (int ii = 0; ii < _goal.conditions.Count; ++ii)
			{
				var condition = _goal.conditions[ii];
				if (condition == null)
				{
					continue;
				}
				
				// Each threshold is the weighted sum of determined and undetermined counts, at
				// least 1: weights 0.5 and 0.25 with 20 and 8 items give 12. Monster goals have no
				// undetermined count.
				condition.count = Math.Max(1, (int)(condition.det * det + condition.undet * undet));
			}
		}
    }
}
