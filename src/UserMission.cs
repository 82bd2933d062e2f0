/*
 * Unity component that holds user, session and level ids, start and end times, turns used and a
 * list of Vector3 positions for one mission record, exposed through unchecked properties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UserMission : MonoBehaviour {

	private int user_id = 0;
	private int session_id = 0;
	private int level_id = 0;
	/// <summary>
	/// DateTime fields default to DateTime.MinValue, so the only way to tell an unset time from a
	/// real one is to compare it with that value.
	/// </summary>
	private DateTime start_time;
	private DateTime end_time;
	private int current_turns_used = 0;
	private DateTime current_time_used;
	private List<Vector3> elements_position;

	public int User_ID {
		get { return this.user_id; }
		set { this.user_id = value; }
	}

	public int Session_ID {
		get { return this.session_id; }
		set { this.session_id = value; }
	}

	public int Level_ID {
		get { return this.level_id; }
		set { this.level_id = value; }
	}

	public DateTime Start_Time {
		get { return this.start_time; }
		set { this.start_time = value; }
	}

	public DateTime End_Time {
		get { return this.end_time; }
		set { this.end_time = value; }
	}

	public int Current_Turns_Used {
		get { return this.current_turns_used; }
		set { this.current_turns_used = value; }
	}

	public DateTime Current_Time_Used {
		get { return this.current_time_used; }
		set { this.current_time_used = value; }
	}

	public List<Vector3> Elements_Position {
		get { return this.elements_position; }
	}
}
