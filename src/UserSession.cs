/*
 * Unity component holding a session's id, the owning user id, and two dates exposed as Stat_Date
 * and Pre_Session_Date.
 */
using UnityEngine;
using System;

public class UserSession : MonoBehaviour {

	[SerializeField]
	private int id = 0;
	[SerializeField]
	private int user_id = 0;
	[SerializeField]
	private DateTime stat_date;
	[SerializeField]
	private DateTime prev_session_date;

	public int ID {
		get { return this.id; }
		set { this.id = value; }
	}

	public int User_ID {
		get { return this.user_id; }
		set { this.user_id = value; }
	}

	public DateTime Stat_Date {
		get { return this.stat_date; }
		set { this.stat_date = value; }
	}

	/// <summary>
	/// Pre_Session_Date reads and writes the field prev_session_date, despite the shorter name.
	/// </summary>
	public DateTime Pre_Session_Date {
		get { return this.prev_session_date; }
		set { this.prev_session_date = value; }
	}
}
