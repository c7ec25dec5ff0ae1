/*
 * Offers boostCount boosts drawn at random by weight from the stage's shop list, and sells them
 * for village coins. buy checks the index, whether the boost would have an effect now, and the
 * balance, then deducts coins, logs analytics and applies the boost to the Game's life or timed
 * boosts. Failures raise popups through the stage's PopupController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace logic
{
	public class InterstageShop
	{
		public static readonly int boostCount = 3;

		private List<level.StageConfig.ShopBoost> _candidateShopBoosts;
		private List<level.StageConfig.ShopBoost> _selectedShopBoosts;
		private Stage _stage;

		public InterstageShop(Stage stage, List<level.StageConfig.ShopBoost> shopBoosts)
		{
			_stage = stage;

			// Copies the list because resetBoosts removes the entries it picks.
			_candidateShopBoosts = new List<level.StageConfig.ShopBoost>();
			for (int ii = 0; ii < shopBoosts.Count; ++ii)
			{
				_candidateShopBoosts.Add(shopBoosts[ii]);
			}
			
			resetBoosts();
		}

        public List<level.StageConfig.ShopBoost> getSelected()
		{
			return _selectedShopBoosts;
		}

		public bool buy(int index)
		{
			if (index >= _selectedShopBoosts.Count)
			{
				return false;
			}

            if (!isPossibleToActivateBoost(index))
            {
                return false;
            }

            level.StageConfig.ShopBoost boost = _selectedShopBoosts[index];
			int curCoins = _stage.getVillageCoins();
			if (curCoins < boost.price)
			{
				// The shortfall is passed to the buy-coins popup.
				int lackedCoins = boost.price - curCoins;
                _stage.PopupController.callIncidentFuncs(Platform.PopupIncident.BUYCOINS, lackedCoins);
                return false;
			}

			if (!_stage.subVillageCoins(boost.price))
			{
				return false;
			}

			AnalyticsData.consumeCoins(boost.price, 0, 1);
			AnalyticsManager.newResourceEventBuyBoost(boost.image, boost.price);
			
			activateBoost(index);
			return true;
		}

		public string getDesc(int index)
		{
			if (index >= _selectedShopBoosts.Count)
			{
				return string.Empty;
			}

			return _selectedShopBoosts[index].desc;
		}

		private void resetBoosts()
		{
			_selectedShopBoosts = new List<level.StageConfig.ShopBoost>();
			
			// With fewer candidates than boostCount, nothing is offered.
			if (_candidateShopBoosts.Count < boostCount)
			{
				return;
			}

			for (int ii = 0; ii < boostCount; ++ii)
			{
				int maxProb = 0;
				for (int jj = 0; jj < _candidateShopBoosts.Count; ++jj)
				{
					maxProb += _candidateShopBoosts[jj].prob;
				}

                // Next excludes maxProb, so randomProb falls in exactly one entry's band: weights
                // 5, 3, 2 give bands 0–4, 5–7 and 8–9, and a draw of 6 picks the second. Removing
                // the pick prevents duplicate offers.
                int randomProb = misc.G.random.Next(0, maxProb);
				int curProb = 0;
				for (int jj = 0; jj < _candidateShopBoosts.Count; ++jj)
				{
					var boost = _candidateShopBoosts[jj];
					curProb += boost.prob;
					if (randomProb < curProb)
					{
						_selectedShopBoosts.Add(boost);
						_candidateShopBoosts.RemoveAt(jj);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Timed boosts are turned on with a value of 30; an unrecognized image does nothing.
		/// </summary>
		private void activateBoost(int index)
		{
            level.StageConfig.ShopBoost boost = _selectedShopBoosts[index];
			if (boost.image == "boostHeart")
			{
				_stage.Game.addLife(1);
			}
			else if (boost.image == "boostHeart2")
			{
				_stage.Game.addLife(2);
			}
			else if (boost.image == "boostDoubleCoins")
			{
				_stage.Game.boosts.turnOn(Boosts.Type.DOUBLECOINS, 30);
			}
			else if (boost.image == "boostMagnet")
			{
				_stage.Game.boosts.turnOn(Boosts.Type.MAGNET, 30);
			}
			else if (boost.image == "boostInvincibility")
			{
				_stage.Game.boosts.turnOn(Boosts.Type.INVINCIBILITY, 30);
			}
		}

        /// <summary>
        /// Heart boosts are refused at full life, and timed boosts while already active, each with
        /// a confirm popup.
        /// </summary>
        private bool isPossibleToActivateBoost(int index)
        {
            level.StageConfig.ShopBoost boost = _selectedShopBoosts[index];
            if (boost.image == "boostHeart")
            {
                if (_stage.Game.isLifeMax())
                {
                    _stage.PopupController.callIncidentFuncs(Platform.PopupIncident.CONFIRM, 2);
                    return false;
                }
            }
            else if (boost.image == "boostHeart2")
            {
                if (_stage.Game.isLifeMax())
                {
                    _stage.PopupController.callIncidentFuncs(Platform.PopupIncident.CONFIRM, 2);
                    return false;
                }
            }
            else if (boost.image == "boostDoubleCoins")
            {
                if (_stage.Game.boosts.isOn(Boosts.Type.DOUBLECOINS))
                {
                    _stage.PopupController.callIncidentFuncs(Platform.PopupIncident.CONFIRM, 3);
                    return false;
                }
            }
            else if (boost.image == "boostMagnet")
            {
                if (_stage.Game.boosts.isOn(Boosts.Type.MAGNET))
                {
                    _stage.PopupController.callIncidentFuncs(Platform.PopupIncident.CONFIRM, 3);
                    return false;
                }
            }
            else if (boost.image == "boostInvincibility")
            {
                if (_stage.Game.boosts.isOn(Boosts.Type.INVINCIBILITY))
                {
                    _stage.PopupController.callIncidentFuncs(Platform.PopupIncident.CONFIRM, 3);
                    return false;
                }
            }

            return true;
        }
	}
}
