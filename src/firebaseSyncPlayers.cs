/*
 * Mirrors a multiplayer room kept in Firebase Realtime Database into the Unity scene, and deletes
 * this client's or stale players' entries from it. Start puts the local player at index 0 of
 * several parallel lists (ids, names, scores, teams, last-update times, scene objects), then
 * _start subscribes to child events on the room's nodes. The base, "_dyna" and "_real" nodes feed
 * the player add, change and remove handlers, "_scores" feeds the scoreboard, "_arrow" spawns
 * projectiles and "_exp" tracks pickups. Remote players are appended to every list in the same
 * step, so one index identifies a player across all lists. Two Invoke loops keep spawning pickups
 * and drop players whose updates stop for more than 20 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;
using Firebase;

using UnityEngine.UI;

/// <summary>
/// Only the first instance becomes _fbsp and runs the setup, so the handlers are subscribed once
/// per scene.
/// </summary>
public class firebaseSyncPlayers : MonoBehaviour{
	/// <summary>
	/// Root reference assigned in _start and used for every write and delete below.
	/// </summary>
	DatabaseReference reference;
	/// <summary>
	/// Projectile prefabs, indexed by the "i" field of an arrow node.
	/// </summary>
	public List<GameObject> arrows;
	/// <summary>
	/// Only players[0] is used, as the template cloned for each remote player.
	/// </summary>
	public List<GameObject> players;
	public List<string> idList = new List<string>();
	public List<string> nameList = new List<string>();
	public List<int> scoreList = new List<int>();
	public List<int> teamList = new List<int>();
	/// <summary>
	/// Time.time of each player's last add or change event, compared against a 20 second limit in
	/// checkNotMoved.
	/// </summary>
	public List<float> timeList = new List<float>();
	/// <summary>
	/// Keys of arrows this client wrote, registered through addArrowName; when their ChildAdded
	/// echo arrives they are deleted instead of spawned.
	/// </summary>
	public List<string> arrowNameList = new List<string>();
	public List<GameObject> playerList = new List<GameObject>();
	/// <summary>
	/// Indices of pickup spawn points that currently hold a pickup, shared by expAdd, expAdded,
	/// expDeleted and ExpDelete.
	/// </summary>
	public List<int> explist = new List<int>();
	public GameObject paused;
	public GameObject stopped;

	/// <summary>
	/// The children of this object are the spawn points; a child's index is the key used under
	/// "_exp".
	/// </summary>
	public GameObject exp;
	public Transform expParent;

	public GameObject instExp;
	public GameObject instHealth;

	public GameObject gaOverBattle;
	public static firebaseSyncPlayers _fbsp;
	public scoreBoard _scoreBoard;
	private string roomtype;
	private string room;

	public bool teamPlay;
	public bool withBot;
	/// <summary>
	/// Time of the last change event for the local player's own key, used to detect that this
	/// client has stopped sending.
	/// </summary>
	private float myLastTime;
	public playerFirebase _playerFire;

	void Start () {
		// A second instance skips all setup but still sets myLastTime below.
		if(_fbsp == null){
			_fbsp = this;
			//online play
			if(PlayerPrefs.GetInt("offline") == 0){
				FirebaseDatabase.DefaultInstance.GoOnline();
			}
			// Drops any writes still queued from earlier use of the database before new listeners
			// are added.
			FirebaseDatabase.DefaultInstance.PurgeOutstandingWrites();
			// The local player takes index 0 in every list; removePlayerOnFirebase relies on this
			// to never remove it.
			idList.Add(PlayerPrefs.GetString("player"));
			nameList.Add(PlayerPrefs.GetString("playerName"));
			scoreList.Add(0);
			timeList.Add(0);
			playerList.Add(_playerFire.gameObject);
			teamList.Add(PlayerPrefs.GetInt("team"));
			roomtype = PlayerPrefs.GetString("roomtype");
			room = PlayerPrefs.GetString("room");
			_start();
		}
		// Starting 10 s ahead gives the local player a 30 s grace period, e.g. Start at t=0 sets
		// 10, so now-20 > 10 cannot hold before t=30.
		myLastTime = Time.time + 10;
	}

	/// <summary>
	/// Needs roomtype and room from Start. The same three player handlers serve the base, "_dyna"
	/// and "_real" nodes, so fields spread across those nodes merge into one player by key.
	/// </summary>
	public void _start(){
		reference = FirebaseDatabase.DefaultInstance.RootReference;

		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room).ChildAdded += playerAdded;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room).ChildChanged += playerChanged;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room).ChildRemoved += playerRemoved;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_dyna").ChildAdded += playerAdded;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_dyna").ChildChanged += playerChanged;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_dyna").ChildRemoved += playerRemoved;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_real").ChildAdded += playerAdded;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_real").ChildChanged += playerChanged;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_real").ChildRemoved += playerRemoved;

		// scoreChanged is bound to both ChildAdded and ChildChanged of "_scores", so first scores
		// and later ones take the same path.
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_scores").ChildAdded += scoreChanged;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_exp").ChildAdded += expAdded;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_arrow").ChildAdded += handleValChangedArrow;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_scores").ChildChanged += scoreChanged;
		FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room+"_exp").ChildRemoved += expDeleted;
		// Starts the self-rescheduling pickup loop and, 10 s later, the idle-player check loop.
		expAdd();
		Invoke("checkNotMoved",10);
		// teamPlay switches both the score formula in scoreChanged and which scoreboard method is
		// called.
		if(PlayerPrefs.GetInt("team5Bool") == 1 || PlayerPrefs.GetInt("roomBool") == 1){
			teamPlay = true;
		}
	}
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// For another player's key, finds or creates that player and applies only the fields present
	/// in the snapshot; for the local key, it only refreshes myLastTime.
	/// </summary>
	void playerChanged(System.Object sender, ChildChangedEventArgs arg) {
		if(_playerFire == null){
			return;
		}
		if(arg.DatabaseError != null){
			Debug.Log(arg.DatabaseError.Message);
			return;
		}
		// Snapshots with no children are ignored.
		if(arg.Snapshot != null && arg.Snapshot.ChildrenCount > 0) {
			DataSnapshot snapshot = arg.Snapshot;
			if (arg.Snapshot.Key != PlayerPrefs.GetString("player")){
				int index = 0;
				if(idList.Contains(snapshot.Key)){
					index = idList.IndexOf(snapshot.Key);
				}else if(snapshot.HasChild("n")){
					GameObject clone = Instantiate(players[0]);
					// Fixed placement until the first x and z values move the clone.
					clone.transform.position = new Vector3(-2.52f, 4.505f, -80);
					idList.Add(snapshot.Key);
					timeList.Add(Time.time);
					scoreList.Add(0);
					// Every list is appended here, so index = Count - 1 points at the same player
					// in each.
					playerList.Add(clone);
					index = idList.Count - 1;
					nameList.Add(snapshot.Child("n").Value.ToString());
					if(snapshot.HasChild("t")){
						teamList.Add(int.Parse(snapshot.Child("t").Value.ToString()));
					}else{
						teamList.Add(0);
					}
				}else{
					return;
				}

				// Refreshing the time keeps this player out of checkNotMoved's removal list.
				timeList[index] = Time.time;

				// An inactive object is reactivated and reset before new values are applied.
				if(!playerList[index].activeSelf){
					playerList[index].SetActive(true);
					playerList[index].GetComponent<playerWrite>().reset();
				}
				// An empty string marks a field absent from this snapshot, so only fields that
				// were sent are passed on.
				string posX= string.Empty;
				string posZ = string.Empty;
				string rotY = string.Empty;
				string hcurrent= string.Empty;
				string anim = string.Empty;
				string animRun= string.Empty;
				string hmax = string.Empty;
				string size = string.Empty;
				if(snapshot.HasChild("s")){
					size = snapshot.Child("s").Value.ToString();
				}
				if(snapshot.HasChild("x")){
					posX = snapshot.Child("x").Value.ToString();
				}
				if(snapshot.HasChild("z")){
					posZ = snapshot.Child("z").Value.ToString();
				}
				if(snapshot.HasChild("y")){
					rotY = snapshot.Child("y").Value.ToString();
				}
				if(snapshot.HasChild("m")){
					hmax = snapshot.Child("m").Value.ToString();
				}
				if(snapshot.HasChild("c")){
					hcurrent = snapshot.Child("c").Value.ToString();
				}
				if(snapshot.HasChild("a")){
					anim = snapshot.Child("a").Value.ToString();
				}
				if(snapshot.HasChild("r")){
					animRun = snapshot.Child("r").Value.ToString();
				}
				// int.Parse and float.Parse throw on text that is not a number, which ends the
				// handler early.
				if(size != string.Empty){
					playerList[index].GetComponent<playerWrite>().setSize(int.Parse(size));
				}
				if(posX != string.Empty){
					playerList[index].GetComponent<playerWrite>().posX(float.Parse(posX));
				}
				if(posZ != string.Empty){
					playerList[index].GetComponent<playerWrite>().posZ(float.Parse(posZ));
				}
				if(rotY != string.Empty){
					playerList[index].GetComponent<playerWrite>().rotY(int.Parse(rotY));
				}
				if(hmax!= string.Empty){
					playerList[index].GetComponent<playerWrite>().healthMax(int.Parse(hmax));
				}
				if(hcurrent != string.Empty){
					playerList[index].GetComponent<playerWrite>().healthCurrent(int.Parse(hcurrent));
				}
				if(anim != string.Empty){
					playerList[index].GetComponent<playerWrite>().animAttack(int.Parse(anim));
				}
				if(animRun != string.Empty){
					playerList[index].GetComponent<playerWrite>().animRunning(int.Parse(animRun));
				}
			}else{
				// The echo of the local player's own writes is the signal checkNotMoved uses for
				// this client.
				myLastTime = Time.time;
			}
		}
	}

	/// <summary>
	/// Same find-or-create path as playerChanged, but it also applies name, hero and team, not
	/// size, and does not touch myLastTime for the local key.
	/// </summary>
	void playerAdded(System.Object sender, ChildChangedEventArgs arg) {
		if(_playerFire == null){
			return;
		}
		if(arg.DatabaseError != null){
			Debug.Log(arg.DatabaseError.Message);
			return;
		}
		if(arg.Snapshot != null && arg.Snapshot.ChildrenCount > 0) {
			DataSnapshot snapshot = arg.Snapshot;
			if (arg.Snapshot.Key != PlayerPrefs.GetString("player")){
				int index = 0;
				if(idList.Contains(snapshot.Key)){
					index = idList.IndexOf(snapshot.Key);
				}else if(snapshot.HasChild("n")){
					GameObject clone = Instantiate(players[0]);
					clone.transform.position = new Vector3(-2.52f, 4.505f, -80);
					idList.Add(snapshot.Key);
					scoreList.Add(0);
					timeList.Add(Time.time);
					playerList.Add(clone);
					index = idList.Count - 1;
					nameList.Add(snapshot.Child("n").Value.ToString());
					if(snapshot.HasChild("t")){
						teamList.Add(int.Parse(snapshot.Child("t").Value.ToString()));
					}else{
						teamList.Add(0);
					}
				}else{
					return;
				}

				timeList[index] = Time.time;

				if(!playerList[index].activeSelf){
					playerList[index].SetActive(true);
					playerList[index].GetComponent<playerWrite>().reset();
				}
				string posX= string.Empty;
				string posZ = string.Empty;
				string rotY = string.Empty;
				string hcurrent= string.Empty;
				string anim = string.Empty;
				string animRun= string.Empty;
				string hmax = string.Empty;
				string pname = string.Empty;
				string team = string.Empty;
				string hero = string.Empty;
				if(snapshot.HasChild("x")){
					posX = snapshot.Child("x").Value.ToString();
				}
				if(snapshot.HasChild("z")){
					posZ = snapshot.Child("z").Value.ToString();
				}
				if(snapshot.HasChild("y")){
					rotY = snapshot.Child("y").Value.ToString();
				}
				if(snapshot.HasChild("n")){
					pname = snapshot.Child("n").Value.ToString();
				}
				if(snapshot.HasChild("h")){
					hero = snapshot.Child("h").Value.ToString();
				}
				if(snapshot.HasChild("t")){
					team = snapshot.Child("t").Value.ToString();
				}
				if(snapshot.HasChild("m")){
					hmax = snapshot.Child("m").Value.ToString();
				}
				if(snapshot.HasChild("c")){
					hcurrent = snapshot.Child("c").Value.ToString();
				}
				if(snapshot.HasChild("a")){
					anim = snapshot.Child("a").Value.ToString();
				}
				if(snapshot.HasChild("r")){
					animRun = snapshot.Child("r").Value.ToString();
				}
				if(pname != string.Empty){
					playerList[index].GetComponent<playerWrite>().setName(pname);
				}
				if(hero != string.Empty){
					playerList[index].GetComponent<playerWrite>().setHero(int.Parse(hero));
				}
				if(posX != string.Empty){
					playerList[index].GetComponent<playerWrite>().posX(float.Parse(posX));
				}
				if(posZ != string.Empty){
					playerList[index].GetComponent<playerWrite>().posZ(float.Parse(posZ));
				}
				if(rotY != string.Empty){
					playerList[index].GetComponent<playerWrite>().rotY(int.Parse(rotY));
				}
				if(hmax!= string.Empty){
					playerList[index].GetComponent<playerWrite>().healthMax(int.Parse(hmax));
				}
				// teamList is also overwritten because creation may have stored the default 0.
				if(team != string.Empty){
					playerList[index].GetComponent<playerWrite>().setTeam(int.Parse(team));
					teamList[index] = int.Parse(team);
				}
				if(hcurrent != string.Empty){
					playerList[index].GetComponent<playerWrite>().healthCurrent(int.Parse(hcurrent));
				}
				if(anim != string.Empty){
					playerList[index].GetComponent<playerWrite>().animAttack(int.Parse(anim));
				}
				if(animRun != string.Empty){
					playerList[index].GetComponent<playerWrite>().animRunning(int.Parse(animRun));
				}
			}
		}
	}

	/// <summary>
	/// Destroys a remote player's object and removes its index from every list, then checks for a
	/// battle win.
	/// </summary>
	void playerRemoved(System.Object sender, ChildChangedEventArgs arg) {
		if(_playerFire == null){
			return;
		}
		if(arg.DatabaseError != null){
			Debug.Log(arg.DatabaseError.Message);
			return;
		}
		if(arg.Snapshot != null && arg.Snapshot.ChildrenCount > 0) {
			DataSnapshot snapshot = arg.Snapshot;
			if (snapshot.Key != PlayerPrefs.GetString("player")){
				if(idList.Contains(snapshot.Key)){
					int index = idList.IndexOf(snapshot.Key);
					playerList[index].GetComponent<playerWrite>().healthCurrent(0);
					playerList[index].GetComponent<playerWrite>().destroyer();
					// The same index is removed from each list so they stay aligned; idList.Remove
					// by value removes the first match, which is that index.
					playerList.RemoveAt(index);
					idList.Remove(snapshot.Key);
					timeList.RemoveAt(index);
					scoreList.RemoveAt(index);
					nameList.RemoveAt(index);
					teamList.RemoveAt(index);
					if(teamPlay){
						_scoreBoard.updateScoreBoardTeam(scoreList.ToArray(), teamList.ToArray());
					}else{
						_scoreBoard.updateScoreBoard(nameList.ToArray(), scoreList.ToArray());
					}
				}
			}
		}
		// Runs even when the removed key was unknown; when only the local player is left in battle
		// mode and the game-over panel is hidden, the local player wins.
		if(idList.Count == 1 && PlayerPrefs.GetInt("battleBool") == 1 && !gaOverBattle.activeSelf){
			_scoreBoard.battleWinVoid();
		}
	}

	/// <summary>
	/// Updates a known player's score and redraws the scoreboard. Without teams the score is s*100
	/// + x*10, e.g. s=3, x=5 gives 350; with teams only s counts.
	/// </summary>
	void scoreChanged(System.Object sender, ChildChangedEventArgs arg) {
		if(_playerFire == null){
			return;
		}
		if(arg.DatabaseError != null){
			Debug.Log(arg.DatabaseError.Message);
			return;
		}
		if(arg.Snapshot != null && arg.Snapshot.ChildrenCount > 0) {
			DataSnapshot snapshot = arg.Snapshot;
			// The local key sits at index 0 of idList, so the local player's score takes this path
			// too.
			int index = 0;
				if(idList.Contains(snapshot.Key)){
					index = idList.IndexOf(snapshot.Key);
					int score = 0;
					if(snapshot.HasChild("s")){
						score = int.Parse(snapshot.Child("s").Value.ToString());
					}
					int kills = 0;
					if(snapshot.HasChild("x")){
						kills = int.Parse(snapshot.Child("x").Value.ToString());
					}
					int finalScore;
					if(teamPlay){
						finalScore = score;
					}else{
						finalScore = (score*100) + (kills*10);
					}
					scoreList[index] = finalScore;
					if(teamPlay){
						_scoreBoard.updateScoreBoardTeam(scoreList.ToArray(), teamList.ToArray());
					}else{
						_scoreBoard.updateScoreBoard(nameList.ToArray(), scoreList.ToArray());
					}
				}
		}
	}

	/// <summary>
	/// Arrows this client wrote are removed from the database on their echo and not spawned here;
	/// any other arrow is built from its fields.
	/// </summary>
	void handleValChangedArrow(System.Object sender, ChildChangedEventArgs arg) {
		if(_playerFire == null){
			return;
		}
		if(arg.DatabaseError != null){
			Debug.Log(arg.DatabaseError.Message);
			return;
		}
		if(arg.Snapshot != null && arg.Snapshot.ChildrenCount > 0){
			string key = arg.Snapshot.Key;
			Debug.Log(arrowNameList.Count+"_countas");
			Debug.Log((_playerFire== null).ToString());
			if(arrowNameList.Contains(key) ){
				reference.Child(roomtype).Child(room+"_arrow").Child(arg.Snapshot.Key).RemoveValueAsync();
				arrowNameList.Remove(arg.Snapshot.Key);
				Debug.Log(key+"_deleted");
			}else{
				DataSnapshot snapshot = arg.Snapshot;
				Debug.Log(arrowNameList.Count+"_count+++");
				Debug.Log(snapshot.Key);
				int arrowID,rot,damage,pushPower;
				int team = 0;
				// Every child except "t" is read without a HasChild check, so the node must carry
				// all of them; "t" defaults to team 0.
				damage = int.Parse(snapshot.Child("d").Value.ToString());
				if(snapshot.HasChild("t")){
					team = int.Parse(snapshot.Child("t").Value.ToString());
				}
				arrowID = int.Parse(snapshot.Child("i").Value.ToString());
				float time,speed,posx, posz,posy;
				speed = float.Parse(snapshot.Child("s").Value.ToString());
				string ownerId = snapshot.Child("o").Value.ToString();
				time = float.Parse(snapshot.Child("r").Value.ToString());
				posx = float.Parse(snapshot.Child("x").Value.ToString());
				rot = int.Parse(snapshot.Child("y").Value.ToString());
				pushPower = int.Parse(snapshot.Child("p").Value.ToString());
				posz = float.Parse(snapshot.Child("z").Value.ToString());
				posy = float.Parse(snapshot.Child("py").Value.ToString());

				// The prefab index is checked only after parsing; an id outside arrows drops the
				// event.
				if(arrowID < 0 || arrowID >= arrows.Count){
					return;
				}
				GameObject clone = Instantiate(arrows[arrowID],new Vector3(posx,posy,posz), Quaternion.identity);
				// Arrows rotate only about Y, using the integer angle sent.
				clone.transform.eulerAngles = (new Vector3(0,rot,0));
				arrow ar = clone.GetComponent<arrow>();
				ar.setTeam(team);
				ar.setSpeed(speed);
				ar.setOwnId(ownerId);
				ar.setDamage(damage,pushPower);
				ar.setTime(time);
				ar.setXY(posx,posz);

				Debug.Log("arrrrow");
			}
		}
	}

	/// <summary>
	/// The node value is the pickup type (0 gives a health pickup, anything else an exp pickup) and
	/// the key is the spawn point index.
	/// </summary>
	void expAdded(System.Object sender, ChildChangedEventArgs arg) {
		if(_playerFire == null){
			return;
		}
		if(arg.DatabaseError != null){
			Debug.Log(arg.DatabaseError.Message);
			return;
		}
		if(arg.Snapshot != null) {
			DataSnapshot snapshot = arg.Snapshot;
			int type = int.Parse(snapshot.Value.ToString());
			int key = int.Parse(snapshot.Key);
			// Keys outside the spawn point range are ignored.
			if(key < 0 || key >= this.exp.transform.childCount){
				return;
			}
			// expAdd fills explist before its own write echoes back, so the echo does not spawn a
			// second pickup.
			if(!explist.Contains(key)){
				if(type == 0){
					GameObject clone = Instantiate(instHealth,this.exp.transform.GetChild(key).position, this.exp.transform.GetChild(key).rotation);
					// Naming the clone by its key lets expDeleted find it with GameObject.Find.
					clone.name = snapshot.Key;
					clone.transform.parent = expParent;
				}else{
					GameObject clone = Instantiate(instExp,this.exp.transform.GetChild(key).position, this.exp.transform.GetChild(key).rotation);
					clone.name = snapshot.Key;
					clone.transform.parent = expParent;
				}
				explist.Add(key);
			}
		}
	}

	/// <summary>
	/// Unlike the other handlers this does not check _playerFire. The index is freed only when an
	/// object of that name is found.
	/// </summary>
	void expDeleted(System.Object sender, ChildChangedEventArgs arg) {
		if(arg.DatabaseError != null){
			Debug.Log(arg.DatabaseError.Message);
			return;
		}
		if(arg.Snapshot != null) {
			DataSnapshot snapshot = arg.Snapshot;
			GameObject clone = GameObject.Find(snapshot.Key);
			if(clone != null){
				Destroy(clone);
				explist.Remove(int.Parse(snapshot.Key));
			}
		}
	}

	/// <summary>
	/// Picks a random spawn point and, if free, spawns a pickup and writes its type;
	/// Random.Range(0,5) on ints gives 0 to 4, so about one in five is health.
	/// </summary>
	private void expAdd(){
			int index = UnityEngine.Random.Range(0,this.exp.transform.childCount);
			// An occupied point just skips this tick without retrying.
			if(!explist.Contains(index)){
				if(UnityEngine.Random.Range(0,5)==0){
					GameObject clone = Instantiate(instHealth,this.exp.transform.GetChild(index).position, this.exp.transform.GetChild(index).rotation);
					clone.name = index.ToString();
					reference.Child(roomtype).Child(room+"_exp").Child(index.ToString()).SetValueAsync(0);
					clone.transform.parent = expParent;
				}else{
					GameObject clone = Instantiate(instExp,this.exp.transform.GetChild(index).position, this.exp.transform.GetChild(index).rotation);
					clone.name = index.ToString();
					reference.Child(roomtype).Child(room+"_exp").Child(index.ToString()).SetValueAsync(1);
					clone.transform.parent = expParent;
				}
				explist.Add(index);
			}
		// Below 100 pickups the loop repeats every 0.5 s offline or 2 s online; at 100 or more the
		// int Range(5,10) gives a 5 to 9 s delay.
		if(explist.Count < 100){
			if(PlayerPrefs.GetInt("offline") == 1){
				Invoke("expAdd",0.5f);
			}else{
				Invoke("expAdd",2);
			}
		}else{
			Invoke("expAdd",UnityEngine.Random.Range(5,10));
		}
		}
		/// <summary>
		/// Deleting the node triggers expDeleted on every listener, which destroys the matching
		/// scene object; name must parse as an int.
		/// </summary>
		public void ExpDelete(string name){
		reference.Child(roomtype).Child(room+"_exp").Child(name).RemoveValueAsync();
		explist.Remove(int.Parse(name));
	}

	/// <summary>
	/// Called by playerFirebase.attacking before the arrow is written, so the echo can be
	/// recognised.
	/// </summary>
	public void addArrowName(string name){
		arrowNameList.Add(name);
	}

	/// <summary>
	/// Needs an object tagged "Player" with a health component.
	/// </summary>
	public void appClosed(){
		removeDB();
		GameObject me = GameObject.FindGameObjectWithTag("Player");
        me.GetComponent<health>().imCloseApp();
	}
	public void appPause(){
		removeDB();
		GameObject me = GameObject.FindGameObjectWithTag("Player");
        me.GetComponent<health>().imCloseApp();
	}

	/// <summary>
	/// Setting dead stops playerFirebase's periodic saves before the local entries are deleted from
	/// "players", the three player nodes and "_scores".
	/// </summary>
	public void removeDB(){
		_playerFire.dead = true;
		string id = PlayerPrefs.GetString("player");
		reference.Child("players").Child(PlayerPrefs.GetString("player")).RemoveValueAsync();
		reference.Child(roomtype).Child(room).Child(id).RemoveValueAsync();
		reference.Child(roomtype).Child(room+"_dyna").Child(id).RemoveValueAsync();
		reference.Child(roomtype).Child(room+"_real").Child(id).RemoveValueAsync();
		reference.Child(roomtype).Child(room+"_scores").Child(id).RemoveValueAsync();
	}

	/// <summary>
	/// Keeps the "players" and "_scores" entries, so the local score survives.
	/// </summary>
	public void removeDBonPlay(){
		_playerFire.dead = true;
		string id = PlayerPrefs.GetString("player");
		reference.Child(roomtype).Child(room).Child(id).RemoveValueAsync();
		reference.Child(roomtype).Child(room+"_dyna").Child(id).RemoveValueAsync();
		reference.Child(roomtype).Child(room+"_real").Child(id).RemoveValueAsync();
	}
	/// <summary>
	/// Returns before rescheduling, so with withBot set this check stops for good.
	/// </summary>
	private void checkNotMoved(){
		if(withBot){
			return;
		}
		float now = Time.time; 
		int index = 0;
		List<int> toRemove = new List<int>();

		// The local player counts as idle when its own echo is more than 20 s old.
		if(now-20 > myLastTime){
			imNotMoved();
		}
		// Index 0 holds the 0 set in Start and is never refreshed, so after 20 s it is collected
		// each pass and then skipped by removePlayerOnFirebase.
		foreach(float time in timeList){
			if(now-20 > time){
				Debug.Log(index+"_notmoved");
				toRemove.Add(index);
			}
			index+=1;
		}
		//Sort and reverse (descending)
		toRemove.Sort();
		toRemove.Reverse();

		foreach(int ind in toRemove){
			removePlayerOnFirebase(ind);
		}
		if(toRemove.Count > 1){
			if(teamPlay){
				_scoreBoard.updateScoreBoardTeam(scoreList.ToArray(), teamList.ToArray());
			}else{
				_scoreBoard.updateScoreBoard(nameList.ToArray(), scoreList.ToArray());
			}
		}
		// Repeats every 10 s while running.
		Invoke("checkNotMoved",10);
	}

	/// <summary>
	/// Deletes a remote player's database entries, destroys its object and drops its index from
	/// each list; callers must pass indices in descending order.
	/// </summary>
	private void removePlayerOnFirebase(int index){
		if(index == 0){
			return;
		}
		reference.Child("players").Child(idList[index]).RemoveValueAsync();
		reference.Child(roomtype).Child(room).Child(idList[index]).RemoveValueAsync();
		reference.Child(roomtype).Child(room+"_dyna").Child(idList[index]).RemoveValueAsync();
		reference.Child(roomtype).Child(room+"_real").Child(idList[index]).RemoveValueAsync();
		reference.Child(roomtype).Child(room+"_scores").Child(idList[index]).RemoveValueAsync();
		playerList[index].GetComponent<playerWrite>().healthCurrent(0);
		playerList[index].GetComponent<playerWrite>().destroyer();
		playerList.RemoveAt(index);
		idList.RemoveAt(index);
		timeList.RemoveAt(index);
		scoreList.RemoveAt(index);
		nameList.RemoveAt(index);
		// teamList is removed only when it is long enough to hold the index.
		if(index < teamList.Count){
			teamList.RemoveAt(index);
		}
	}

	/// <summary>
	/// Only online play reports the local player as idle.
	/// </summary>
	private void imNotMoved(){
		if(PlayerPrefs.GetInt("offline") != 1){
			GameObject me = GameObject.FindGameObjectWithTag("Player");
        	me.GetComponent<health>().imNotMoved();
		}
	}

}
