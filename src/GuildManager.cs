/*
 * Holds the local player's guild and membership, copied from the inspector-set tmpGuild with the
 * member rank set to Leader. Both getters refresh this data when more than five seconds have
 * passed since the last update.
 */
using Assets._Data.Unlocks;
using Assets._GUI._Daikon.Screen;
using UnityEngine;

public class GuildManager : Singleton<GuildManager> {
	public Guild tmpGuild;
	private Guild localGuild;
	private GuildMember localGuildMemeber;
    private float lastUpdateTime;

	public GuildManager() {}

	void Start () {
		UpdateGuildInfo();
	}

	public void UpdateGuildInfo () {
        lastUpdateTime = Time.time;

        localGuild		= tmpGuild;
		localGuildMemeber.guild	= localGuild;
		localGuildMemeber.rank = GuildMember.Rank.Leader;
	}

	public Guild LocalPlayerGuild {
		get {
            // The absolute difference also triggers a refresh if Time.time is behind
            // lastUpdateTime.
            if (Mathf.Abs(lastUpdateTime - Time.time) > 5)
            {
                UpdateGuildInfo();
            }

            return localGuild;
		}
	}

	public GuildMember LocalPlayerGuildMember {
        get {
            if (Mathf.Abs(lastUpdateTime - Time.time) > 5) {
                UpdateGuildInfo();
            }

            return localGuildMemeber;
        }
    }
}
