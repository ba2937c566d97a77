/*
 * Builds a popup that lists the friends who can currently receive a life, lets the player tick
 * them one at a time or all at once, and sends lives to the ticked ones. OnIntroStart reads the
 * friends dictionary (id to display name) from FbService, creates one item for each eligible
 * friend and hooks up the select-all toggle. Item ticks feed m_sendHeartsToFriendsList, which
 * decides the send button state. Sending passes that list to FbService and TransactionalManager,
 * and the FbService callback closes the popup. OnOutroEnd removes the toggle listeners and
 * destroys the created items, so each opening starts from fresh lists.
 */
using QuameVio.BubbleShooter;
using Facebook.Unity;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace QuameVio.Smurfs
{
	public class SendLivesPopup : ClosePopup
	{
		[SerializeField]
		private Transform m_sendLivesParent;
		[SerializeField]
		private SendLivesItem m_sendLivesItemPrefab;
		[SerializeField]
		private GridLayoutGroup m_sendLivesGrid;
		[SerializeField]
		private Transform m_noFriendsParent;
		[SerializeField]
		private Toggle m_selectAllToggle;
		[SerializeField]
		private Button m_sendLivesButton;
		[SerializeField]
		private GameObject m_sendLivesGraphic_enabled;
		[SerializeField]
		private GameObject m_sendLivesGraphic_disabled;
		[SerializeField]
		private AudioClip m_sendSfx;

		/// <summary>
		/// Items instantiated for the current opening; they are created in OnIntroStart and
		/// destroyed in OnOutroEnd.
		/// </summary>
		private List<SendLivesItem> createdItems;

		private List<string> m_facebookIds;

		/// <summary>
		/// Ids of the currently ticked friends, in tick order; the whole list is sent in one call.
		/// </summary>
		private List<string> m_sendHeartsToFriendsList;

		//-------------------------------------------------------
		protected override void OnIntroStart ()
		{
			base.OnIntroStart ();
			// Both lists are replaced on every opening, so ticks and items from an earlier opening
			// do not carry over.
			m_sendHeartsToFriendsList = new List<string> ();
			createdItems = new List<SendLivesItem> ();
			Dictionary<string, string> friends = FbService.instance.Friends;

			// The reset happens before the listener is added below, so clearing the toggle does
			// not run HandleSelectAllToggleEvent.
			if (m_selectAllToggle) {
				m_selectAllToggle.isOn = false;
			}
			if (friends.Count > 0) {
				m_noFriendsParent.gameObject.SetActive (false);
				m_sendLivesButton.interactable = true;
				m_selectAllToggle.interactable = true;
				m_selectAllToggle.onValueChanged.AddListener (HandleSelectAllToggleEvent);
				foreach (KeyValuePair<string, string> friend in friends) {
					// Friends who fail CanSendLifeToFriend get no item, so the grid can be empty
					// even when the dictionary is not.
					if (FbService.instance.CanSendLifeToFriend (friend.Key)) {
						CreateSendLifeItem (friend.Key, friend.Value);
					}
				}
			} else {
				m_noFriendsParent.gameObject.SetActive (true);
				m_selectAllToggle.interactable = false;
				m_sendLivesButton.interactable = false;
			}
		}

		//-------------------------------------------------------
		protected override void OnOutroEnd ()
		{
			if (m_selectAllToggle == null) {
				LogIt.Error (this, "null m_selectAllToggle on the SendLivesPopup");
			} else {
				if (m_selectAllToggle.onValueChanged == null) {
					LogIt.Error (this, "Unexpected null onValueChanged");
				} else {
					// Without this, every reopening would add another HandleSelectAllToggleEvent
					// listener, and select-all would run once for each past opening.
					m_selectAllToggle.onValueChanged.RemoveAllListeners ();
				}
			}

			if (createdItems == null) {
				LogIt.Error (this, "null createdItems");
			} else {
				for (int i = 0; i < createdItems.Count; i++) {
					if (createdItems [i] != null && createdItems [i].gameObject != null) {
						Destroy (createdItems [i].gameObject);
					}
				}
			}
			base.OnOutroEnd ();
		}

		//-------------------------------------------------------
		public void HandleSendLivesButtonClick ()
		{
			if (m_sendHeartsToFriendsList == null) {
				LogIt.Error (this, "null m_sendHeartsToFriendsList");
			} else {
				// With nothing ticked, the click does nothing: no sound, no send and no
				// notification.
				if (m_sendHeartsToFriendsList.Count > 0) {
					if (AudioManager.instance == null) {
						LogIt.Error (this, "null AudioManager");
					} else {
						AudioManager.instance.PlaySoundEffect (m_sendSfx);
					}
					if (FbService.instance == null) {
						LogIt.Error (this, "null FbService");
					} else {
						// The popup closes only when this callback runs HandleHeartsSendToFriends.
						FbService.instance.SendHeartsToListOfFriends (m_sendHeartsToFriendsList, HandleHeartsSendToFriends);
					}
					if (TransactionalManager.instance == null) {
						LogIt.Error (this, "null TransactionalManager");
					} else {

						TransactionalManager.instance.SendNotifications (TransactionalManager.NotificationType.HeartSent, m_sendHeartsToFriendsList, null);
					}
				}
			}
		}

		//-------------------------------------------------------
		private void CreateSendLifeItem (string fbId, string fbName)
		{
			SendLivesItem sendLivesItem = Instantiate<SendLivesItem> (m_sendLivesItemPrefab, m_sendLivesGrid.transform);
			sendLivesItem.transform.localScale = Vector3.one;
			sendLivesItem.transform.localPosition = Vector3.zero;
			// Each item reports its tick changes, together with its friend id, through
			// ToggleEvent; this is how m_sendHeartsToFriendsList is kept up to date.
			sendLivesItem.ToggleEvent += HandleToggleEvent;
			sendLivesItem.UpdatePlayerInfo (fbId, fbName);
			createdItems.Add (sendLivesItem);
		}

		//-------------------------------------------------------
		private void HandleToggleEvent (bool isActive, string fbId)
		{
			if (isActive) {
				m_sendHeartsToFriendsList.Add (fbId);
			} else {
				// Remove drops the first matching id and does nothing if the id is absent.
				m_sendHeartsToFriendsList.Remove (fbId);
			}
			ToggleSendButtonState ();
		}

		//-------------------------------------------------------
		private void HandleSelectAllToggleEvent (bool isActive)
		{
			if (isActive) {
				for (int i = 0; i < createdItems.Count; i++) {
					createdItems [i].ActivateItem ();
				}
			} else {
				for (int i = 0; i < createdItems.Count; i++) {
					createdItems [i].DisableItem ();
				}
			}

			ToggleSendButtonState ();
		}

		//-------------------------------------------------------
		private void ToggleSendButtonState ()
		{
			// Each UI reference goes through Unity's object truth test, so a missing button or
			// graphic is skipped instead of throwing.
			if (m_sendHeartsToFriendsList.Count > 0) {
				if (m_sendLivesButton) {
					m_sendLivesButton.interactable = true;
				}
				if (m_sendLivesGraphic_enabled) {
					m_sendLivesGraphic_enabled.SetActive (true);
				}
				if (m_sendLivesGraphic_disabled) {
					m_sendLivesGraphic_disabled.SetActive (false);
				}
			} else {
				if (m_sendLivesButton) {
					m_sendLivesButton.interactable = false;
				}
				if (m_sendLivesGraphic_enabled) {
					m_sendLivesGraphic_enabled.SetActive (false);
				}
				if (m_sendLivesGraphic_disabled) {
					m_sendLivesGraphic_disabled.SetActive (true);
				}
			}
		}

		//-------------------------------------------------------
		private void HandleHeartsSendToFriends (IAppRequestResult result)
		{
			// The result is not inspected, so the popup closes whatever the outcome of the
			// request.
			DispatchCloseEvent ();
		}
	}

}
