/*
 * Account info
 * Hold information about current user
 */

using System;
using UnityEngine;

namespace DalriVex.FlatArmy2.Character
{
	/// <summary>
	/// Every field marked SaveValue is written to and read from JSON under its name in lower case,
	/// so renaming a field changes its JSON key.
	/// </summary>
	[Serializable]
	public class AccountInfo : BaseSaveObject
	{
    [SaveValue]
		public RatingInfo Rating;
    
    [SaveValue]
    public ProtectedInt Level;

    [SaveValue]
    public int Last_build_number;

    /// <summary>
    /// It gives if the player is banned.
    /// </summary>
    [SaveValue]
    public bool Banned;

    [SaveValue]
    public string pid = string.Empty; // player id on server
    
    [SaveValue]
    public string Nickname = string.Empty; // Player's nickname
    
    [SaveValue]
    public string Facebook_Id = string.Empty; // Facebook ID
    
    [SaveValue]
    public string FacebookName = string.Empty; // Facebook name
    
    [SaveValue]
    public string Device_Id = string.Empty; // Device identifier
    
    [SaveValue]
    public string Device_Model = string.Empty; // Device model
    
    [SaveValue]
    public string Device_os = string.Empty; // OS name & version
    
    [SaveValue]
    public string Last_version = string.Empty; // Last played version
    
    [SaveValue]
    public string language = string.Empty;
    
    /// <summary>
    /// Place in all statistics
    /// </summary>
    public int Place { get; set; }

    /// <summary>
    /// A new account starts at level 1 with a fresh rating.
    /// </summary>
    public AccountInfo()
    {
      Rating = new RatingInfo();
      Level = 1;
    }

    /// <summary>
    /// Built anew on every get from the current pid and Device_Id, so changes to those fields show
    /// up on the next read.
    /// </summary>
    public CredentialsInfo Credentials
    {
      get { return new CredentialsInfo(pid, Device_Id); }
    }

    public int Warnings { get; protected set;  }

    /// <summary>
    /// warning_score is read straight from the server JSON after the marked fields are loaded;
    /// Warnings is not a SaveValue field and is never written back.
    /// </summary>
    public override void LoadFromJson(Center.SimpleJSON.JSONNode json)
    {
      base.LoadFromJson(json);
      Warnings = json["warning_score"];
    }

    public override string ToString()
    {
      return String.Format("[AccountInfo] {0} {1}", Nickname, Level);
    }
	}
}
