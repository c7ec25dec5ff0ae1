/*
 * Handles the stage's GAMEOVER state. The constructor registers showGameOver for transitions into
 * GAMEOVER, and that handler moves the stage straight on to RESTART. viewUpdate only acts while
 * the stage is still in GAMEOVER and the animator is Idle. After more than 2 seconds it calls
 * exit, which releases the UI, fires the animator's exit trigger and moves the stage to END.
 * releaseGameObjects forces the animator out of any state.
 */
using UnityEngine;
using UnityEngine.UI;
using logic.level;
using logic;
using misc;

namespace view
{
	public class GameOver
	{
		private Stage _stage;
		private Animator _animator;
		/// <summary>
		/// 0 while counting down; viewUpdate sets it to 2 so the exit runs only once.
		/// </summary>
		private int _state;
		private int _stateCount;
		private float _stateSec;
		private bool _isActiveNow;

		public GameOver (Stage stage)
		{
			_stage = stage;
			_animator = GameObject.Find ("/Game/GameOver").GetComponent<Animator> ();
			
			_stage.StateController.pushFuncTransit (typeof(Stage.State), Stage.State.GAMEOVER, showGameOver);
		}

		public void releaseGameObjects()
		{
			if (_isActiveNow) {
				UIController.Instance ().release ();
			}
			_isActiveNow = false;

			_animator.SetBool ("show", false);
			_animator.SetTrigger ("forceFinish");
			_animator.SetTrigger ("exit");
		}

		private void showGameOver()
		{
			_stage.StateController.transit (Stage.State.RESTART);
		}

		public void viewUpdate (float dt)
		{
			if (_animator == null) {
				return;
			}
			if (_stage.StateController.CurrentState != Stage.State.GAMEOVER) {
				return;
			}

			if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				if (_state == 0) {
					_stateSec += dt;
					// dt adds up only on frames where the animator is Idle, and the test is
					// strictly greater than 2 seconds.
					if (_stateSec > 2f) {
						_state = 2;
						_stateSec = 0f;
						exit ();
					}
					return;
				}

			}
		}
		
		private void restart ()
		{
			// Guards against acting after the stage has left GAMEOVER, for example from a late
			// click.
			if (_stage.StateController.CurrentState != Stage.State.GAMEOVER) {
				return;
			}

			if (_isActiveNow) {
				UIController.Instance ().release ();
			}
			_isActiveNow = false;

			_animator.SetTrigger ("exit");
			SoundManager.Instance().play (SoundManager.Instance().soundClick);
			_stage.StateController.transit (Stage.State.RESTART);
		}
		
		private void exit ()
		{
			// Does nothing once the stage has left GAMEOVER, so a second call cannot transit
			// twice.
			if (_stage.StateController.CurrentState != Stage.State.GAMEOVER) {
				return;
			}
			if (_isActiveNow) {
				UIController.Instance ().release ();
			}
			_isActiveNow = false;

			_animator.SetTrigger ("exit");
			_stage.StateController.transit (Stage.State.END);
		}
	}
}
