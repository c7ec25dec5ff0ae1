/*
 * Fills the in-stage status widgets under /Status/Fadable, which OutOfStageStatus hides outside a
 * stage, from the game's notifiers: the lives (Goal/Life), coins, distance, the timer of a time
 * goal or else the goal's count, the hero's and the rival's points (VS, shown only with a rival),
 * and under Boost one object per boost that is on, with its Alert before a timed boost runs out.
 * The widgets are found through their parent, as Transform.Find also finds inactive ones.
 */
using UnityEngine;
using logic;
using misc;
using Text = UnityEngine.UI.Text;

namespace view
{
    public class StageStatus : View
    {
        private Stage _stage;
        private Text _life;
        private Text _coin;
        private Text _dist;
        private Text _timer;
        private Text _goalCount;
        private Text _vs;
        private Transform _boost;
        private int _heroPoints;
        private int _otherHeroPoints;

        public StageStatus(ViewParent parent, Stage stage)
            : base(parent, stage)
        {
            _stage = stage;
            Transform fadable = GameObject.Find("/Status/Fadable").transform;
            _life = fadable.Find("Goal/Life").GetComponent<Text>();
            _coin = fadable.Find("Coin").GetComponent<Text>();
            _dist = fadable.Find("Dist").GetComponent<Text>();
            _timer = fadable.Find("Timer").GetComponent<Text>();
            _goalCount = fadable.Find("GoalCount").GetComponent<Text>();
            _vs = fadable.Find("VS").GetComponent<Text>();
            _boost = fadable.Find("Boost");

            Game game = stage.Game;
            string goalType = game.Goal.getGoal().type;
            _timer.gameObject.SetActive(goalType == "time");
            _goalCount.gameObject.SetActive(goalType != "time");
            _vs.gameObject.SetActive(stage.OtherHeroManager.getHero(goalType) != null);

            game.LifeChange.push(onLifeChange);
            game.CoinsChange.push(onCoinsChange);
            game.DistChange.push(onDistChange);
            game.Goal.setFuncUpdateGoalStatus(updateGoalStatus, onHeroPoints, onOtherHeroPoints);
            game.boosts.BoostChange.push(onBoostChange);
            game.boosts.BoostOverAlert.push(onBoostOverAlert);

            onLifeChange(game.Life);
            onCoinsChange(game.Coins);
            onDistChange(game.Distance);
            updateGoalStatus();
            updateVS();
            for (int i = 0; i < (int)Boosts.Type.COUNT; i++)
            {
                onBoostChange(i);
            }
        }

        private void onLifeChange(int life)
        {
            _life.text = string.Format(logic.Text.remainedHeart, life);
        }

        private void onCoinsChange(int coins)
        {
            _coin.text = coins.ToString();
        }

        private void onDistChange(int dist)
        {
            _dist.text = dist.ToString();
        }

        // A time goal's count is its remaining time.
        private void updateGoalStatus()
        {
            Goal goal = _stage.Game.Goal;
            if (goal.getGoal().type == "time")
            {
                _timer.text = Helper.GetTimerTime(goal.getCurrentCount());
            }
            else
            {
                var conditions = goal.getGoal().conditions;
                _goalCount.text = goal.getCurrentLogicCount() + "/" + conditions[conditions.Count - 1].count;
            }
        }

        private void onHeroPoints(int points)
        {
            _heroPoints = points;
            updateVS();
        }

        private void onOtherHeroPoints(int points)
        {
            _otherHeroPoints = points;
            updateVS();
        }

        private void updateVS()
        {
            _vs.text = _heroPoints + " : " + _otherHeroPoints;
        }

        private void onBoostChange(int boost)
        {
            Transform shown = _boost.Find(Boosts.Names[boost]);
            shown.gameObject.SetActive(_stage.Game.boosts.isOn((Boosts.Type)boost));
            shown.Find("Alert").gameObject.SetActive(false);
        }

        private void onBoostOverAlert(int boost)
        {
            _boost.Find(Boosts.Names[boost] + "/Alert").gameObject.SetActive(true);
        }
    }
}
