/*
 * PlayMaker state actions in the GameActions category that let FSMs drive the game: scene setup
 * and teardown, slither lookup and score polling, time limits, guide progress and rewards, swiper
 * settings, lobby dialogs and UI pointer events. Most do their work in OnEnter and call Finish at
 * once. The score, time and guide-check actions can keep polling in OnUpdate when everyFrame is
 * set, while ShowMessageBox, GuideComplete and UITriggerEvent stay active until a callback fires
 * or the state exits. Several check a singleton for null and simply finish when it is absent.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace GameActions {
	[ActionCategory("GameActions")]
	public class AdjustSceneParamsSP: FsmStateAction
	{
		[RequiredField]
		public FsmInt	initialBeanCount;

		[RequiredField]
		public FsmFloat	compensateBeanThreshold;

		[RequiredField]
		public FsmInt	aiCount;

		public override void Reset()
		{
			initialBeanCount = 0;
			compensateBeanThreshold = 0f;
			aiCount = 0;
		}

		// Code that runs when entering the state.
		public override void OnEnter()
		{
			// With no in-game scene nothing is adjusted, but Finish still runs so the FSM moves
			// on.
			if (InGameScene.Inst != null)
			{
				InGameSceneSP.Inst.AdjustSceneParams ((uint)initialBeanCount.Value, compensateBeanThreshold.Value, aiCount.Value);
			}

			Finish();
		}
	}

	[ActionCategory("GameActions")]
	public class BackToLobby: FsmStateAction
	{
		// Code that runs when entering the state.
		public override void OnEnter()
		{
			if (InGameScene.Inst != null)
			{
				InGameScene.Inst.BackToLobby();
			}

			Finish();
		}
	}

	/// <summary>
	/// Both flags default to true in Reset, so a newly added action clears slithers and beans
	/// unless a flag is unchecked.
	/// </summary>
	[ActionCategory("GameActions")]
	public class ClearScene: FsmStateAction
	{
	    public FsmBool clearSlithers;
        public FsmBool clearBeans;

		public override void Reset()
		{
			clearSlithers = true;
			clearBeans = true;
		}

		// Code that runs when entering the state.
		public override void OnEnter()
		{
			if (InGameScene.Inst != null)
			{
	            if (clearSlithers.Value)
	            {
	                InGameSceneSP.Inst.DestroyAllSlithers();
	            }

	            if (clearBeans.Value)
	            {
	                InGameSceneSP.Inst.DestroyAllBeans();
	            }
			}

			Finish();
		}
	}

    /// <summary>
    /// Spawns the player with the server parameters' initialScore as its starting score;
    /// firstInCenter is passed straight through to CreatePlayer.
    /// </summary>
    [ActionCategory("GameActions")]
    public class CreatePlayerSlitherSP: FsmStateAction
    {
        public FsmBool		firstInCenter;

        public override void Reset()
        {
        	firstInCenter = false;
        }

        // Code that runs when entering the state.
        public override void OnEnter()
        {
            if (InGameSceneSP.Inst != null)
            {
                InGameSceneSP.Inst.CreatePlayer(InGameSceneSP.Inst.m_ServerParams.initialScore, firstInCenter.Value);
            }

            Finish();
        }
    }

    [ActionCategory("GameActions")]
	public class FindSlither: FsmStateAction
	{
		public FsmInt		slitherId;
        public FsmString    slitherName;
		public FsmBool		isPlayer;

		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmGameObject	store;

		public override void Reset()
		{
			slitherId = 0;
            slitherName = null;
			isPlayer = false;
			store = null;
		}

		// Code that runs when entering the state.
		public override void OnEnter()
		{
			// Lookup order: with isPlayer, the controller's own slither; otherwise by name when it
			// is non-empty, falling back to the numeric id if the name finds nothing. For example,
			// an empty name with id 7 goes straight to FindSlither(7u).
			Slither slither = null;
			if (isPlayer.Value)
			{
				if (PlayerController.Inst != null)
				{
					slither = PlayerController.Inst.Slither;
				}
			}
			else
			{
				if (InGameScene.Inst != null)
				{
                    if (!string.IsNullOrEmpty(slitherName.Value))
                    {
                        slither = InGameScene.Inst.FindSlither(slitherName.Value);
                    }

                    if (slither == null)
                    {
                        slither = InGameScene.Inst.FindSlither((uint)slitherId.Value);
                    }
				}
			}

			// Store is always written, null when nothing was found, so an object from an earlier
			// run is not left behind.
			store.Value = slither != null ? slither.gameObject : null;
			Finish();
		}
	}

    [ActionCategory("GameActions")]
    public class FindWithTagInUI: FsmStateAction
    {
        [UIHint(UIHint.Tag)]
        public FsmString withTag;

        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject	store;

        public override void Reset()
        {
            withTag = null;
            store = null;
        }

        // Code that runs when entering the state.
        public override void OnEnter()
        {
            // The "Untagged" tag skips the search entirely and leaves store unchanged.
            if (withTag.Value != "Untagged")
            {
                // FindGameObjectWithTag returns only active objects; the fallback walks the
                // current lobby's hierarchy with GetChild, which also reaches inactive children.
                store.Value = GameObject.FindGameObjectWithTag(withTag.Value);
                if (store.Value == null && UILobby.Current != null)
                {
                    Transform found = this.RecursiveFindWithTag(UILobby.Current.transform, withTag.Value);
                    if (found != null)
                    {
                        store.Value = found.gameObject;
                    }
                }
            }

            Finish();
        }

        /// <summary>
        /// Depth-first pre-order search: the node itself is tested before its children in index
        /// order, so the first match on the earliest branch wins.
        /// </summary>
        Transform RecursiveFindWithTag(Transform t, string tag)
        {
            // Found?
            if (t.tag.Equals(tag))
                return t;

            // Search children...
            int childCount = t.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                Transform child = t.GetChild(i);
                Transform found = this.RecursiveFindWithTag(child, tag);
                if (found != null)
                    return found;
            }

            // Can't find it!
            return null;
        }
    }

	[ActionCategory("GameActions")]
	public class GameEnd: FsmStateAction
	{
		// Code that runs when entering the state.
		public override void OnEnter()
		{
			if (InGameScene.Inst != null)
			{
				InGameScene.Inst.OnGameEnd.Invoke();
			}

			Finish();
		}
	}

	/// <summary>
	/// Passes the sampler with minVal and maxVal (0.2 and 0.3 after Reset) to
	/// GenerateBeansFromShape; an object that is not a ShapeSampler is skipped without error.
	/// </summary>
	[ActionCategory("GameActions")]
	public class GenerateBeansFromShapeSP: FsmStateAction
	{
		[RequiredField]
		[ObjectType(typeof(ShapeSampler))]
		public FsmObject	shape;

		public FsmFloat		minVal;

		public FsmFloat		maxVal;
        
        public FsmBool      playerRelative;

		public override void Reset()
		{
			minVal = 0.2f;
			maxVal = 0.3f;
			shape = null;
		}

		// Code that runs when entering the state.
		public override void OnEnter()
		{
			if (InGameSceneSP.Inst != null)
			{
				ShapeSampler ss = shape.Value as ShapeSampler;
				if (ss != null)
				{
					InGameSceneSP.Inst.GenerateBeansFromShape(ss, minVal.Value, maxVal.Value, playerRelative.Value);
				}
			}

			Finish();
		}
	}

	[ActionCategory("GameActions")]
	public class GetSlitherScore : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject slither;
		
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmFloat store;

		public bool everyFrame;

		/// <summary>
		/// Cached at enter so OnUpdate does not repeat GetComponent; when the object or its Slither
		/// component is missing, store is left untouched.
		/// </summary>
		private Slither m_Slither = null;

		public override void Reset()
		{
			slither = null;
			store = null;
			everyFrame = true;
		}

		public override void OnEnter()
		{
			if (slither.Value != null)
			{
				m_Slither = slither.Value.GetComponent<Slither>();
			}

			DoGetScore();

			// With everyFrame (true after Reset) the action stays active and OnUpdate copies the
			// score every frame.
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoGetScore();
		}

		private void DoGetScore()
		{
			if (m_Slither != null)
			{
                store.Value = m_Slither.Score;
			}
		}
	}

    [ActionCategory("GameActions")]
    public class GetSwiperType: FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmInt		store;

        // Code that runs when entering the state.
        public override void OnEnter()
        {
            // Exposes the saved swiper type as its integer enum value; SetSwiperType below does
            // the reverse cast.
            store.Value = (int)GameSettings.Inst.SwiperType;
            Finish();
        }
    }

	[ActionCategory("GameActions")]
	public class GetTimeLeft: FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmFloat store;
		
		public bool everyFrame;
		
		public override void Reset()
		{
			store = null;
			everyFrame = true;
		}
		
		public override void OnEnter()
		{
            // Read once on enter and, when everyFrame is set, again each frame in OnUpdate.
            store.Value = InGameScene.Inst.TimeLeft;

			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
            store.Value = InGameScene.Inst.TimeLeft;
		}
	}

    [ActionCategory("GameActions")]
    public class GuideComplete: FsmStateAction
    {
        public int guideID;
        public override void Reset()
        {
            guideID = 0;
        }
        public override void OnEnter()
        {
            // Only an incomplete guide causes server work: SetGuide marks it first, then, if the
            // guide table row has a non-empty exchange code, a reward exchange request is queued
            // after it.
            if(LocalPlayerDatabase.IsGuideComplete(guideID) == false)
            {
                {
                    GameMessages.GameHttpSequence seq = new GameMessages.GameHttpSequence();
                    seq.Add(delegate
                    {
                        return LocalPlayerDatabase.SetGuide(guideID, null);
                    });
                    if (string.IsNullOrEmpty(LocalResources.GuideTable.Get(guideID).ExchangeCode) == false)
                    {
                        seq.Add(delegate
                        {
                            return RequestGuideReward();
                        });
                    }

					// Finish is passed as both arguments to Run, so either callback ends the
					// action; until then the FSM waits in this state.
					seq.Run(Finish, Finish);
                }
            }else
            {
				Finish();
            }

        }

        /// <summary>
        /// Builds an exchange request from the guide's code and stores the response in
        /// GameRuntimeMP.GuideRewards; returning the async callback lets the sequence run this as
        /// one of its steps.
        /// </summary>
        private GameMessages.HttpAsyncCallback RequestGuideReward()
        {
            GameMessages.HttpRequestExchangeRewards msg = new GameMessages.HttpRequestExchangeRewards();
            msg.exchangeCode = LocalResources.GuideTable.Get(guideID).ExchangeCode;
            return GameHttpManager.Inst.Send<GameMessages.HttpResponseExchangeRewards>(msg, delegate(GameMessages.HttpResponseExchangeRewards response)
            {
                GameRuntimeMP.GuideRewards = response;
            }, null, null);
        }
    }

    [ActionCategory("GameActions")]
    public class IsGuideComplete : FsmStateAction
    {
        public int guideID;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmBool store;

        public bool everyFrame;

        public override void Reset()
        {
            guideID = 0;
            store = null;
            everyFrame = false;

        }

        public override void OnEnter()
        {
            // everyFrame is false after Reset, so by default the flag is read once and the action
            // finishes.
            store.Value = LocalPlayerDatabase.IsGuideComplete(guideID);
            if(everyFrame == false)
                Finish();
        }

        public override void OnUpdate()
        {
            store.Value = LocalPlayerDatabase.IsGuideComplete(guideID);
        }
    }

    [ActionCategory("GameActions")]
    public class SetInGameTimeLimit: FsmStateAction
    {
        public FsmFloat		timeLimit;

        public override void Reset()
        {
        	// Reset sets -1, and the value is handed unchanged to ResetTimeLimit.
        	timeLimit = -1f;
        }

        // Code that runs when entering the state.
        public override void OnEnter()
        {
            if (InGameSceneSP.Inst != null)
            {
                InGameSceneSP.Inst.ResetTimeLimit(timeLimit.Value);
            }

            Finish();
        }
    }

	[ActionCategory("GameActions")]
	public class SetSwiperType: FsmStateAction
	{
		public FsmInt	swiperType;

		// Code that runs when entering the state.
		public override void OnEnter()
		{
            // The int is cast directly to SwiperInputType, and the settings are saved at once so
            // the choice persists.
            GameSettings.Inst.SwiperType = (SwiperInputType)swiperType.Value;
            GameSettings.Inst.SavePlayerSettings();

			Finish();
		}
	}

	[ActionCategory("GameActions")]
	public class ShowMessageBox: FsmStateAction
	{
		public FsmString	content;
		public FsmString	title;
		public FsmString	ok;
		public FsmString	cancel;
		public FsmBool		showYesNo;
		public FsmEvent		onOK;
		public FsmEvent		onCancel;

		public override void Reset()
		{
			content = null;
			title = null;
			ok = null;
			cancel = null;
			showYesNo = true;
		}

		// Code that runs when entering the state.
		public override void OnEnter()
		{
			// With a lobby the action does not finish here; it stays active until OnOK or OnCancel
			// fires. Without a lobby it finishes immediately and neither event is sent.
			if (UILobby.Current != null)
			{
				if (showYesNo.Value)
				{
					UILobby.Current.ShowMessageBoxYesNo(content.Value, ok.Value, cancel.Value, title.Value, OnOK, OnCancel);
				}
				else
				{
					// The single-button dialog wires only OnOK, so onCancel can never fire on this
					// path.
					UILobby.Current.ShowMessageBoxOK(content.Value, ok.Value, title.Value, OnOK);
				}
			}
			else
			{
				Finish();
			}
		}

		void OnOK()
		{
			Fsm.Event(onOK);
			Finish();
		}

		void OnCancel()
		{
			Fsm.Event(onCancel);
			Finish();
		}
	}

	[ActionCategory("GameActions")]
	public class ShowUITipsDialog: FsmStateAction
	{
		public FsmBool show;
		public FsmFloat duration;
		public FsmString message;
		public FsmVector2 offset;
        public FsmBool flip;
		public FsmGameObject anchorTarget;

		public override void Reset()
		{
            show = false;
            flip = false;
			duration = 0f;
			message = null;
			offset = new FsmVector2();
			anchorTarget = null;
		}
		
		public override void OnEnter()
		{
			if (UILobby.Current != null)
			{
				if (show.Value)
				{
					// Without an anchor object, or one lacking a RectTransform, rt stays null and
					// is passed to ShowTipDialog as null.
					RectTransform rt = null;
					if (anchorTarget.Value != null)
					{
						rt = anchorTarget.Value.GetComponent<RectTransform>();
					}

					UILobby.Current.ShowTipDialog(message.Value, offset.Value, duration.Value, rt, flip.Value);
				}
				else
				{
					UILobby.Current.HideTipDialog();
				}
			}
            // Finishes on every path, including when no lobby exists.
            Finish();
		}
	}

    [ActionCategory("GameActions")]
    public class StartGuide: FsmStateAction
    {
        public FsmInt		guideID;
        public FsmString playerName;

        public override void Reset()
        {
            guideID = null;
            playerName = null;
        }

        // Code that runs when entering the state.
        public override void OnEnter()
        {
            // Forwards the name and guide id to EnterMainGame; with no instance nothing starts,
            // but the action still finishes.
            if (EnterMainGame.Inst != null)
            {
                EnterMainGame.Inst.StartGuide(playerName.Value, guideID.Value);
            }
            Finish();
        }
    }

    [ActionCategory("GameActions")]
    public class StopLocalServer: FsmStateAction
    {
        public override void Reset()
        {
        }

        // Code that runs when entering the state.
        public override void OnEnter()
        {
            LocalServerSP.Stop();
            Finish();
        }
    }

    [ActionCategory("GameActions")]
    public class UITriggerEvent : FsmStateAction
    {
        [CheckForComponent(typeof(UnityEngine.EventSystems.UIBehaviour))]
        [RequiredField]
        public FsmGameObject gameObject;
        public FsmEvent onPointerDown;
        public FsmEvent onPointerUp;
        public FsmEvent onPointerEnter;
        public FsmEvent onPointerExit;
        public FsmEvent onPointerClick;

        /// <summary>
        /// Kept so OnExit can remove the same handlers OnEnter added; otherwise they would outlive
        /// the state and send events to an FSM that has moved on.
        /// </summary>
        private EventTriggerListener listener = null; 

        public override void Reset()
        {
            gameObject = null;
            onPointerDown = null;
        }

        public override void OnEnter()
        {
            GameObject go = this.gameObject.Value;
            if (go != null)
            {
                // The action never calls Finish; it stays active, turning pointer callbacks into
                // FSM events, until the state exits.
                listener = EventTriggerListener.Get(go);
                listener.onDown += this.OnPointerDown;
                listener.onClick += this.OnPointerClick;
                listener.onUp += this.OnPointerUp;
                listener.onEnter += this.OnPointerEnter;
                listener.onExit += this.OnPointerExit;
            }
        }

        public override void OnExit()
        {
            if (listener != null)
            {
                listener.onDown -= this.OnPointerDown;
                listener.onClick -= this.OnPointerClick;
                listener.onUp -= this.OnPointerUp;
                listener.onEnter -= this.OnPointerEnter;
                listener.onExit -= this.OnPointerExit;
            }

            base.OnExit();
        }

        /// <summary>
        /// Each handler forwards one pointer callback to its matching FSM event.
        /// </summary>
        private void OnPointerDown()
        {
            this.Fsm.Event(this.onPointerDown);
        }

        private void OnPointerUp()
        {
            this.Fsm.Event(this.onPointerUp);
        }

        private void OnPointerEnter()
        {
            this.Fsm.Event(this.onPointerEnter);
        }

        private void OnPointerExit()
        {
            this.Fsm.Event(this.onPointerExit);
        }

        private void OnPointerClick()
        {
            this.Fsm.Event(this.onPointerClick);
        }
    }
}
