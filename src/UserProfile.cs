/*
 * Unity component holding one player's profile: id, nickname, refer value, energy and coin counts
 * with their totals, the in-level flag, 2D coordinates, transport name, bonus counter, daily flag
 * and play statistics. Every property is a bare get/set with no checks, so nothing stops Energy
 * from exceeding Energy_Total or going negative. As a MonoBehaviour it is meant to be added to a
 * GameObject with AddComponent, not created with new.
 */
using UnityEngine;
using System;

public class UserProfile : MonoBehaviour {

	private int id = 0;
	private string nickname;
	private string refer;
	private int energy = 0;
	private int energy_total = 0;
	private int pzcoins = 0;
	private int pzcoins_total = 0;
	private bool in_level = false;
	/// <summary>
	/// coords is a Vector2, unlike the Vector3 coordinates in UserCity and UserFriends. Copying
	/// from those drops z, and copying back sets z to 0.
	/// </summary>
	private Vector2 coords;
	private string transport;
	private int bonus_iter = 0;
    private Boolean daily = false;

    [Space] //statistic block
    private int passedPuzzles = 0;
    private int totalActions = 0;
    private float totalPlayingTime = 0;

	public int ID {
		get { return this.id; }
		set { this.id = value; }
	}

	public string NickName {
		get { return this.nickname; }
		set { this.nickname = value; }
	}

	public string Refer {
		get { return this.refer; }
		set { this.refer = value; }
	}

	public int Energy {
		get { return this.energy; }
		set { this.energy = value; }
	}

	public int Energy_Total {
		get { return this.energy_total; }
		set { this.energy_total = value; }
	}

	public int Pzcoins {
		get { return this.pzcoins; }
		set { this.pzcoins = value; }
	}

	public int Pzcoins_total {
		get { return this.pzcoins_total; }
		set { this.pzcoins_total = value; }
	}

	public bool In_Level {
		get { return this.in_level; }
		set { this.in_level = value; }
	}

	public Vector2 Coords {
		get { return this.coords; }
		set { this.coords = value; }
	}

	public string Transport {
		get { return this.transport; }
		set { this.transport = value; }
	}

	public int Bonus_Iter {
		get { return this.bonus_iter; }
		set { this.bonus_iter = value; }
	}

    public bool Daily {
		get { return this.daily; }
		set { this.daily = value; }
	}

    public int PassedPuzzles
    {
        get { return this.passedPuzzles; }
        set { this.passedPuzzles = value; }
    }

    public int TotalActions
    {
        get { return this.totalActions; }
        set { this.totalActions = value; }
    }

    public float TotalPlayingTime
    {
        get { return this.totalPlayingTime; }
        set { this.totalPlayingTime = value; }
    }
}
