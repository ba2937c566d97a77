/*
 * Fills the pre-level popup with the level's goal texts, mission item icons and counts, the
 * super-character portrait and the streak crown, and for minimap event levels, how many event
 * levels remain. The caller passes the level data to UpdateLevelInfoPopupData, which chooses one
 * of three layouts: infinity mode, minimap level or the normal mission layout. The lifecycle
 * overrides keep the booster HUD counts current. On the gameplay scene they attach a
 * rewarded-video button, and a completed video grants a random booster. On outro they undo the
 * per-opening changes: the crown listener and gray material, the ad callback and attachment, and
 * the boss images.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using QuameVio.Frameworks.Localization;
using QuameVio.MinimapEvent;
using QuameVio.ToolTips;


namespace QuameVio.Smurfs
{
	public class SmurfLevelInfoPopup : LevelInfoPopup
	{
		#region EXPOSED FIELDS

		[SerializeField]
		private GameObject m_debugPanel;

		[SerializeField]
		private Text m_debugTargetWinRateText;

		[SerializeField]
		private Text m_gameModeTitleText;

		[SerializeField]
		private Text m_gameModeSubText;

		[SerializeField]
		private LevelInfoBoosterHud m_boosterHud;

		[SerializeField]
		private GameObject m_mission1Object;
		[SerializeField]
		private GameObject m_mission2Object;

		[SerializeField]
		private Image m_missionItemImage1;
		[SerializeField]
		private Text m_missionItemProgress1;

		[SerializeField]
		private Image m_missionItemImage2;
		[SerializeField]
		private Text m_missionItemProgress2;

		[SerializeField]
		private IconDatabase m_iconDatabase;

		[SerializeField]
		private BoosterDatabase m_boosterDatabase;

		[SerializeField]
		private GameObject m_clearAllBubblesImage;

		[SerializeField]
		private Image m_smurfetteImage;
		[SerializeField]
		private Image m_heftyImage;
		[SerializeField]
		private Image m_brainyImage;
		[SerializeField]
		private Image m_clumsyImage;
		[SerializeField]
		private Image m_azraelImage;
		[SerializeField]
		private Image m_gargamelImage;

		[SerializeField]
		private GameObject m_smurfCollectTitleTextObject;

		[SerializeField]
		private Text m_debugHeftysChallengeText;

		[SerializeField]
		private Image m_decorationGiftImage;

		[SerializeField]
		private GameObject m_blueSwipePaintObject;

		[SerializeField]
		private GameObject m_minimapImage;

		[SerializeField]
		private GameObject m_missionGoalParent;

		[SerializeField]
		private GameObject m_rainbowChestParent;

		[SerializeField]
		private Image m_streakCrownImage;

		[SerializeField]
		private Material m_grayMat;

		[SerializeField]
		private Button m_streakCrownButton;
		#endregion
		/// <summary>
		/// Set by UpdateLevelInfoPopupData and read when rolling the reward booster; on a minimap
		/// level the first booster rolled is accepted.
		/// </summary>
		private bool m_isMinimapLevel = false;
		private bool m_dirty;
		private CollectNpcAnimController m_smurfAnim;
		private ItemProgress[] m_items;

		#region

		public LevelInfoBoosterHud boosters
		{
			get
			{
				return m_boosterHud;
			}
		}
		#endregion

		#region METHODS
		/// <summary>
		/// Maps the target win rate to a label: 20 or below is HARD, 21 to 49 is MEDIUM, and 50 or
		/// above is EASY. For example, 35 gives "Target Win Rate: 35 (MEDIUM)". The text is written
		/// only when debugPanelActive is true.
		/// </summary>
		private void UpdateDebugPanel(int targetWinRate)
		{
			bool debugPanelActive = false;		// change for testing
			m_debugPanel.SetActive(debugPanelActive);
			if (debugPanelActive)
			{
				string difficulty = "EASY";
				if (targetWinRate <= 20)
				{
					difficulty = "HARD";
				}
				else if (targetWinRate <= 49)
				{
					difficulty = "MEDIUM";
				}
				m_debugTargetWinRateText.text = string.Format("Target Win Rate: {0} ({1})", targetWinRate, difficulty);
			}
		}

	public void UpdateLevelInfoPopupData(ItemProgress[] items, ILevelData lData, int streakLevel, bool isInfinityMode, bool isMinimapLevel, int targetWinRate)
	{
		UpdateDebugPanel(targetWinRate);

		// levelIndex comes from the base popup. On a super or booster tutorial level, the crown is
		// grayed and clicking it opens a tooltip.
		bool isFtueAtEnabled = FtueManager.Instance.IsSuperOrBoosterFtueAtLevelNumber(m_boosterDatabase, levelIndex);
		m_isMinimapLevel = isMinimapLevel;
		// Minimap levels never show the crown, whatever the streak.
		if (streakLevel > 0 && !isMinimapLevel)
		{
			m_streakCrownImage.gameObject.SetActive(true);
			m_streakCrownImage.sprite = m_iconDatabase.GetIconForStreak(streakLevel);
			if (isFtueAtEnabled)
			{
				m_streakCrownImage.material = m_grayMat;
				if (m_streakCrownButton)
				{
					// OnOutroEnd removes this listener and resets the material, so repeated
					// openings do not stack listeners.
					m_streakCrownButton.onClick.AddListener(HandleStreakCrownClicked);
				}
			}	
		}
		else
		{
			m_streakCrownImage.gameObject.SetActive(false);
		}

		string gameMode = lData.GameMode;
		// Set only for the boss modes; later it keeps the boss text in place when the first
		// mission icon falls back to the unknown sprite.
		bool isSmurfCollectKidMode = false;

		PickSuperSmurfImage(lData);
			// These defaults are applied on every call, so the branches below only switch on what
			// they need.
			m_minimapImage.SetActive(false);
			m_blueSwipePaintObject.SetActive(true);
			m_smurfCollectTitleTextObject.SetActive(false);
			m_decorationGiftImage.gameObject.SetActive(false);
			m_debugHeftysChallengeText.gameObject.SetActive(false);
			// Modes are compared by their enum names as strings; a mode not listed here leaves the
			// previous title, subtext and clear-all image unchanged.
			if (gameMode == GameMode.PopBubbles.ToString())
			{
				m_gameModeSubText.text = Localization.GetText("Clear_All_Bubbles_Subtext");
				m_gameModeTitleText.text = Localization.GetText("Clear_All_Bubbles_Title");
				m_clearAllBubblesImage.SetActive(true);
			}
			else if (gameMode == GameMode.RescueSmurf.ToString())
			{
				m_gameModeSubText.text = Localization.GetText("Collect_Items_Subtext");
				m_gameModeTitleText.text = Localization.GetText("Collect_Items_Title");

				m_clearAllBubblesImage.SetActive(false);
			}
			else if (gameMode == GameMode.BossWithNpc.ToString() || gameMode == GameMode.BossOnly.ToString())
			{
				isSmurfCollectKidMode = true;
				m_gameModeSubText.text = Localization.GetText("Boss_Mode_Subtext");
				m_gameModeTitleText.text = Localization.GetText("Boss_Mode_Title");

				m_clearAllBubblesImage.SetActive(false);
			}

			// Infinity mode takes priority over the minimap and normal layouts, and it hides both
			// mission slots.
			if (isInfinityMode)
			{
				m_mission1Object.SetActive(false);
				m_mission2Object.SetActive(false);
				UpdateLevelHeaderText(Localization.GetText("HeftysChallenge"));
			}
			else if(isMinimapLevel) //show the blue map BG and the "level 3 of 5" statement and the "can you help find the huckleberry house" statement
			{
				m_blueSwipePaintObject.SetActive(false);
				m_minimapImage.SetActive(true);
				m_clearAllBubblesImage.SetActive(false);
				m_mission1Object.SetActive(false);
				m_mission2Object.SetActive(false);

				// Without event data, five levels are assumed; with it, remaining = numberOfLevels
				// - progress. For example, 5 levels with 2 done gives 3 and the general header
				// formatted with 3, while 4 done gives 1 and the single-level header.
				int progressLeft = 5 - MinimapEventManager.Instance.GetCurrentEventProgress();
				MinimapEventData eData = MinimapEventManager.Instance.GetActiveOrUpcomingEvent();
				if (eData != null)
				{
					progressLeft = eData.numberOfLevels - MinimapEventManager.Instance.GetCurrentEventProgress();
				}
			
				string desiredEventHeader = string.Empty;
				switch(progressLeft)
				{
				case 1:
					desiredEventHeader = Localization.GetText("Minimap_PreLevelPopup_1LevelLeft_Header");
					break;
				default:
					// A FormatException from the localized string is logged, and the header stays
					// an empty string.
					try
					{
						desiredEventHeader = string.Format(Localization.GetText("Minimap_PreLevelPopup_Header"), progressLeft);
					}
					catch (System.FormatException e)
					{
						LogIt.Error(this, "Format exception : " + e.ToString());
					}

					break;
				}
				UpdateLevelHeaderText(desiredEventHeader);

				//update the subtext with our data:
				if( eData == null )
				{
					LogIt.Error(this, "null eData");
				}
				else
				{
					m_gameModeSubText.text = Localization.GetText(eData.eventPreLevelBlurb_id);
				}
			}
			else
			{
				// useTempIcon marks that the first item had no sprite of its own;
				// ShowFirstMainProgressBar then leaves the count text and icon untouched.
				bool useTempIcon = false;
				string iconPath;
				Sprite sprite;

				if(items != null && items.Length >= 1)
				{
					if( !string.IsNullOrEmpty(items[0].stringId) )
					{
						useTempIcon = false;
                        m_mission1Object.SetActive(true);
						iconPath = "MissionItemSprites/" + items[0].stringId;

						// The sprite is loaded from Resources by item id; when the item is not on
						// a temp icon, ShowFirstMainProgressBar replaces it with the icon database
						// entry.
						sprite = Resources.Load<Sprite>(iconPath);
						if (sprite == null)
						{
							// The id is upper-cased first, so the gold box check ignores case.
							if( items[0].stringId.ToUpper().Contains("GOLDBOX") )
							{
								LogIt.Tom("Finding Gold box icon", null);
								sprite = m_iconDatabase.GetIcon("goldBox");
							}
							else
							{
								LogIt.Warn("SmurfLevelInfoPopup : Received a null sprite at " + iconPath + " . Loading a temp icon for now.");
								useTempIcon = true;
								if( !isSmurfCollectKidMode )
								{
									LogIt.Warn(
										"***** Robin ***** Currently changed to just say collect since we don't have text for each smecial character(animals).");
									m_gameModeSubText.text = string.Empty;
									m_gameModeTitleText.text = string.Empty;
									m_smurfCollectTitleTextObject.SetActive(true);
								}
								//else: the Boss Character Mode has already filled in this text (Help X crush Y)!
								sprite = Resources.Load<Sprite>("MissionItemSprites/Unknown");
							}
						}

						m_missionItemImage1.sprite = sprite;

						ShowFirstMainProgressBar(items[0], useTempIcon);
					}
					else
					{
						m_mission1Object.SetActive(false);
					}
				}
				else
				{
					m_mission1Object.SetActive(false);
				}

				if (items != null && items.Length >= 2)
				{
					if( !string.IsNullOrEmpty(items[1].stringId) )
					{
                        m_mission2Object.SetActive(true);
						iconPath = "MissionItemSprites/" + items[1].stringId;

						// The second slot has no fallback, and ShowSecondMainProgressBar then
						// overwrites the icon from the database.
						sprite = Resources.Load<Sprite>(iconPath);
						m_missionItemImage2.sprite = sprite;

						ShowSecondMainProgressBar(items[1]);
					}
					else
					{
						m_mission2Object.SetActive(false);
					}
				}
				else
				{
					m_mission2Object.SetActive(false);
				}
				// A boss-only level with no items shows one boss image, chosen by whether it is a
				// mission level; OnOutroStart hides both again.
				if( items == null && gameMode == GameMode.BossOnly.ToString() )
				{
					if( !LevelMetaDatabase.IsMissionLevel(levelIndex) )
					{
						if( m_azraelImage )	m_azraelImage.gameObject.SetActive(true);
					}
					else
					{
						if( m_gargamelImage )	m_gargamelImage.gameObject.SetActive(true);
					}
				}
				// Mission levels swap the goal display for the rainbow chest and relabel the
				// collect title through its localizer.
				bool isRainbow = LevelMetaDatabase.IsMissionLevel(levelIndex);
				m_missionGoalParent.SetActive(!isRainbow);
				m_rainbowChestParent.SetActive(isRainbow);
				if( isRainbow )
				{
					BaseLocalizer loc = m_smurfCollectTitleTextObject.GetComponent<BaseLocalizer>();
					loc.id = "Collect_Chest_Text";
					loc.RefreshText();
				}
			}
		}
		private void HandleStreakCrownClicked()
		{
			// Fetches the tooltip by key, points it at the streak tutorial text and opens it at
			// the crown button's position.
			ToolTipText textTip = ToolTipService.instance.GetToolTip<ToolTipText>("MaxSmurfText");
			if (textTip == null || textTip.toolTipText == null)
			{
				LogIt.Error(this, "null textTip or toolTipText");
				return;
			}
			textTip.toolTipText.id = "ToolTip_Streak_DIsabled_Tutorial";
			ToolTipService.instance.OpenAt(textTip, m_streakCrownButton.transform.position);
		}

        private void PickSuperSmurfImage(ILevelData lData)
        {
            string superSmurfId = FlatLevelData.GetSuperSmurfId(lData);
			// Each image is active only on an exact id match, so at most one shows; an id that
			// matches none leaves all four hidden and is logged.
			m_brainyImage.gameObject.SetActive(superSmurfId == "BrainySmurf");
			m_clumsyImage.gameObject.SetActive(superSmurfId == "ClumsySmurf");
			m_smurfetteImage.gameObject.SetActive(superSmurfId == "Smurfette");
			m_heftyImage.gameObject.SetActive(superSmurfId == "HeftySmurf");
            if (m_brainyImage.gameObject.activeSelf == false &&
                m_clumsyImage.gameObject.activeSelf == false &&
                m_smurfetteImage.gameObject.activeSelf == false &&
                m_heftyImage.gameObject.activeSelf == false)
            {
                LogIt.Error(nameof(SmurfLevelInfoPopup), "Could not find a super smurf image for " + superSmurfId);
            }
        }

        /// <summary>
        /// isItASmurf receives useTempIcon, so the count and database icon are written only when
        /// the item had a real sprite.
        /// </summary>
        private void ShowFirstMainProgressBar(ItemProgress ip, bool isItASmurf = false)
        {
            if (!isItASmurf)
            {
	            m_missionItemProgress1.text = "x" + ip.totalQuantity;
				m_missionItemImage1.sprite = m_iconDatabase.GetIcon(ip.stringId);
            }
        }
        private void ShowSecondMainProgressBar(ItemProgress ip)
        {
        	m_missionItemProgress2.text = "x" + ip.totalQuantity;
			m_missionItemImage2.sprite = m_iconDatabase.GetIcon(ip.stringId);
        }
        #endregion

        #region OVERRIDE METHODS

        protected override void OnBackButton()
		{
			//Disable back button during loading screen
			if (LoadingScreen.isLoading) return;

			base.OnBackButton();
		}

		protected override void OnIntroEnd()
		{
			boosters.UpdateInventoryCount();
	
			base.OnIntroEnd();
		}

		protected override void OnIntroStart()
		{
			if (boosters == null)
			{
				LogIt.Error(this, "null boosters");
			}
			else
			{
				// The counts are refreshed and the remembered toggles consumed before
				// base.OnIntroStart runs the intro.
				boosters.UpdateInventoryCount();
				boosters.ConsumeRememberedToggles();
			}
			base.OnIntroStart();

			bool ready = Sony.Advertising.IsPlacementReady(Sony.AdLocation.PRERANDOMBOOSTER);
			Scene scene = SceneManager.GetActiveScene();
			if (ready)
			{
				bool inGame = (scene.name == "SmurfsGameplay");
				// The ad button is attached only when the placement is ready, the active scene is
				// SmurfsGameplay and the PRELEVEL_REWARDED_AD_TOGGLE constant is 0.
				if (inGame && GameConstants.GetInt("PRELEVEL_REWARDED_AD_TOGGLE") == 0 )
				{
					// Adding one on both sides reduces to levelIndex equal to a booster's required
					// level; for example, a required level of 10 skips the ad when levelIndex is
					// 10.
					if(levelIndex + 1 == m_boosterDatabase.GetRequiredLevelToComplete(BoosterType.StarShower) + 1 ||
						levelIndex + 1 == m_boosterDatabase.GetRequiredLevelToComplete(BoosterType.SuperFill) + 1 ||
						levelIndex + 1 == m_boosterDatabase.GetRequiredLevelToComplete(BoosterType.MoreBubbles) + 1)
						{
							LogIt.Log(this, "We're on a booster FTUE level, so skipping rewarded ad placement." );
							return;
						}

					if(rewardedVideoAttachment == null)
					{
						LogIt.Error(this, "null rewardedVideoAttachment");
					}
					else
					{
						// Unsubscribing first keeps a single HandleRewardedVideoWatched
						// subscription however often the popup opens.
						rewardedVideoAttachment.onVideoFinished -= HandleRewardedVideoWatched;
						rewardedVideoAttachment.onVideoFinished += HandleRewardedVideoWatched;
						rewardedVideoAttachment.Attach(videoButtonAttachPoint, Sony.AdLocation.PRERANDOMBOOSTER, "randomBooster");
					}
				}
			}
		}

		private void HandleRewardedVideoWatched(bool didCompleteVideo)
		{
			if (didCompleteVideo)
			{
				//Sometimes booster is defaulted to spaceship, and not sure why.
				//So, I added extra-safety to ensure that it is completely random.
				BoosterType desiredBooster = BoosterType.None;	
				bool foundDesiredBooster = false;
				int tempInfiniteLoopBreaker = 0;

				while (!foundDesiredBooster)
				{
					BoosterType[] allowedBoosters = new BoosterType[] { BoosterType.StarShower, BoosterType.SuperFill, BoosterType.MoreBubbles };
					desiredBooster = allowedBoosters[Random.Range(0, allowedBoosters.Length)];
					int requiredLevel = m_boosterDatabase.GetRequiredLevelToComplete(desiredBooster);
					tempInfiniteLoopBreaker++;
					// A pick is rerolled while its required level is not -1 and is at least
					// levelIndex + 1. After 100 tries, the current pick is kept. Example: with
					// levelIndex 5 and required levels 3, 8 and 12, only the booster needing level
					// 3 is accepted.
					if (requiredLevel >= (levelIndex + 1) && requiredLevel != -1 && !m_isMinimapLevel && tempInfiniteLoopBreaker < 100) continue;
					foundDesiredBooster = true;
				}

				// The award goes to the first SmurfsActualGame found in the scene.
				FindObjectOfType<SmurfsActualGame>().HandleRandomBoosterAwarded(desiredBooster);
			}
		}

		protected override void OnOutroEnd()
		{
			boosters.UpdateInventoryCount();
			if (m_streakCrownImage)
			{
				// Clearing the material undoes the tutorial gray before the next opening.
				m_streakCrownImage.material = null;
			}
			if (m_streakCrownButton)
			{
				m_streakCrownButton.onClick.RemoveListener(HandleStreakCrownClicked);
			}
			base.OnOutroEnd();
		}

		protected override void OnOutroStart()
		{
			if(rewardedVideoAttachment == null)
			{
				LogIt.Error(this, "OnOutroStart has a null rewardedVideoAttachment");
			}
			else
			{
				rewardedVideoAttachment.onVideoFinished -= HandleRewardedVideoWatched;
				// Detaches only while the attachment is still parented under this popup's attach
				// point, so an attachment moved elsewhere is left in place.
				if (rewardedVideoAttachment.transform.parent == videoButtonAttachPoint)
				{
					rewardedVideoAttachment.Detach();
				}
			}
			if(boosters == null)
			{
				LogIt.Error(this, "OnOutroStart experienced a null boosters");
			}else
			{
				boosters.UpdateInventoryCount();
			}
			if(m_azraelImage)
			{
				m_azraelImage.gameObject.SetActive(false);
			}
			if(m_gargamelImage)
			{
				m_gargamelImage.gameObject.SetActive(false);
			}
			base.OnOutroStart();
		}

		#endregion
		#region PRIVATE_VARIABLES
		/// <summary>
		/// Found in the scene on first use and cached; Unity's null check means a destroyed
		/// attachment is searched for again.
		/// </summary>
		private RewardedVideoAttachment rewardedVideoAttachment
		{
			get
			{
				if (m_rewardedVideoAttachment == null)
				{
					m_rewardedVideoAttachment = FindObjectOfType<RewardedVideoAttachment>();
				}
				return m_rewardedVideoAttachment;
			}
		}
		#endregion

		#region PRIVATE_EXPOSED_VARIABLES
		private RewardedVideoAttachment m_rewardedVideoAttachment;
		[SerializeField] private Transform videoButtonAttachPoint;
		#endregion
	}
}
