/*
 * Publishes the local player's state to its room in Firebase Realtime Database. Start reads the
 * room and ids from PlayerPrefs, writes the initial record through restart and a zero score, and
 * Update then writes position and Y rotation to "_real" saveRate times a second until dead is set.
 * The other methods write single fields to "_dyna", arrows to "_arrow" and scores to "_scores",
 * which firebaseSyncPlayers reads back on every client.
 */
using UnityEngine;
using Firebase.Database;
using Firebase;

public class playerFirebase : MonoBehaviour {
	DatabaseReference reference;
	private string roomtype;
	private string room;

	private string roomname = string.Empty;
	private string playerid = "player";
	private string playerName = "a";
	/// <summary>
	/// Saves per second; e.g. 10 gives one write every 0.1 s, while 0 makes the interval infinite
	/// so nothing is saved.
	/// </summary>
	public int saveRate;
	private float time;
	public Transform rotate;

	public firebaseSyncPlayers _sync;
	/// <summary>
	/// Set by firebaseSyncPlayers.removeDB and removeDBonPlay to stop saves; restart clears it.
	/// </summary>
	public bool dead;

	// Use this for initialization
	void Start () {
		reference = FirebaseDatabase.DefaultInstance.RootReference;
		roomname = PlayerPrefs.GetString("room");
		playerid = PlayerPrefs.GetString("player");
		playerName = PlayerPrefs.GetString("playerName");
		roomtype = PlayerPrefs.GetString("roomtype");
		restart();
		score(0);
	}

	public void restart()
		{
			dead = false;
			playerAt player = new playerAt(playerName,PlayerPrefs.GetInt("hero"), PlayerPrefs.GetInt("team"));
			string json = JsonUtility.ToJson(player);
			// SetRawJsonValueAsync replaces the whole base record for this player with name, hero
			// and team.
			reference.Child(roomtype).Child(roomname).Child(playerid).SetRawJsonValueAsync(json);

			// Presence flag under "players", deleted again by removeDB.
			reference.Child("players").Child(PlayerPrefs.GetString("player")).SetValueAsync(1);
		}
	// Update is called once per frame
	void Update () {
		if(!dead){
			time += Time.deltaTime;
			// time is reset to 0 rather than reduced, so any overshoot past the interval is
			// dropped.
			if(time >= 1f/saveRate){
				time = 0;
				save();
			}
		}
	}

	private void save(){
		
		// Position goes out as strings and the Y angle is truncated to an int.
		playerAtXyz player = new playerAtXyz(this.transform.position.x.ToString() ,  this.transform.position.z.ToString(), (int)rotate.eulerAngles.y);

		string json = JsonUtility.ToJson(player);
		reference.Child(roomtype).Child(roomname+"_real").Child(playerid).SetRawJsonValueAsync(json);
	}

	public void healthMax(int val){
		reference.Child(roomtype).Child(roomname+"_dyna").Child(playerid).Child("m").SetValueAsync(val);
	}
	public void setSize(int val){
		reference.Child(roomtype).Child(roomname+"_dyna").Child(playerid).Child("s").SetValueAsync(val);
	}

	public void healthCurrent(int val){
		reference.Child(roomtype).Child(roomname+"_dyna").Child(playerid).Child("c").SetValueAsync(val);
	}

	public void animationAttacking(bool val){
		reference.Child(roomtype).Child(roomname+"_dyna").Child(playerid).Child("a").SetValueAsync(val?1:0);
	}

	public void animationRunning(bool val){
		reference.Child(roomtype).Child(roomname+"_dyna").Child(playerid).Child("r").SetValueAsync(val?1:0);
	}

	public void attacking(int random, int arrowIndex, float posx, float posz, float posy, int roty, int damage, float range, float speed, int push, string ownerID, int team){
		// Registered before the write so the sync class deletes the echo instead of spawning a
		// second arrow.
		_sync.addArrowName("arrow"+random);
		Projectile _arrow = new Projectile(ownerID,posx,posz,posy, roty, range, damage, 	speed, push, arrowIndex,team);
		Debug.Log(speed.ToString());

		string json = JsonUtility.ToJson(_arrow);

		reference.Child(roomtype).Child(roomname+"_arrow").Child("arrow"+random).SetRawJsonValueAsync(json);
	}
	public void xp(int xp){
		reference.Child(roomtype).Child(roomname+"_scores").Child(PlayerPrefs.GetString("player")).Child("x").SetValueAsync(xp);
	}

	public void score(int score){
		reference.Child(roomtype).Child(roomname+"_scores").Child(playerid).Child("s").SetValueAsync(score);
	}
	/// <summary>
	/// Adds score to the owner's "s" in a transaction; prefixing "0" turns a missing value into 0
	/// and 25 into "025", e.g. score 10 on 25 stores 35.
	/// </summary>
	public void deadS(int score, string ownerId){
		FirebaseDatabase.DefaultInstance
			.GetReference(roomtype).Child(roomname+"_scores").Child(ownerId).Child("s")
			.RunTransaction(mutableData => {
					mutableData.Value = score + int.Parse("0" + mutableData.Value);
					return TransactionResult.Success(mutableData);
			});
	}

}
