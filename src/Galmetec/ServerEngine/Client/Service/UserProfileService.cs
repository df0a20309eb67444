using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;
using Galmetec.ServerEngine.Client.Model;

namespace Galmetec.ServerEngine.Client.Service
{
    /// <summary>
    /// Player profiles: the own profile and its parts (needs a login), and other players' public
    /// profiles. Every call blocks; null means the call failed.
    /// </summary>
    public class UserProfileService : ServiceBase
    {
        public UserProfileService() : base("UserProfile")
        {
        }

        /// <summary>Creates the profile of a new account (no login needed yet).</summary>
        public UserProfile AddUserProfile(int userId)
        {
            return UserProfile.FromWire(Call("AddUserProfile", Args("UserId", userId)) as Dictionary<string, object>);
        }

        /// <summary>The logged-in player's profile (userId must be the session's own).</summary>
        public UserProfile GetUserProfile(int userId)
        {
            return UserProfile.FromWire(Call("GetUserProfile", Args("UserId", userId)) as Dictionary<string, object>);
        }

        public List<Reagent> GetReagents()
        {
            object result;
            if (!TryCall("GetReagents", null, out result))
                return null;
            return Reagent.ListFromWire(result);
        }

        public List<HeroUserData> GetHeroes()
        {
            object result;
            if (!TryCall("GetHeroes", null, out result))
                return null;
            return HeroUserData.ListFromWire(result);
        }

        /// <summary>Public profiles of the named players; unknown names are left out.</summary>
        public List<UserProfileDTO> GetUserProfiles(string[] usernames)
        {
            object result;
            if (!TryCall("GetUserProfiles", Args("Usernames", Wire.ToList(usernames)), out result))
                return null;
            return UserProfileDTO.ListFromWire(result);
        }

        /// <summary>One page (from 1) of the players whose name starts with the prefix.</summary>
        public PagginatedUserProfilesDTO FindUserProfilesByUsernamePrefix(string prefix, int itemsOnPage, int page)
        {
            Dictionary<string, object> d = Call("FindUserProfilesByUsernamePrefix",
                Args("Prefix", prefix, "ItemsOnPage", itemsOnPage, "Page", page)) as Dictionary<string, object>;
            if (d == null)
                return null;
            PagginatedUserProfilesDTO dto = new PagginatedUserProfilesDTO();
            dto.TotalCount = Wire.GetInt(d, "TotalCount");
            dto.Page = Wire.GetInt(d, "Page");
            dto.ItemsOnPage = Wire.GetInt(d, "ItemsOnPage");
            dto.UserProfileDtos = UserProfileDTO.ListFromWire(Wire.Get(d, "UserProfileDtos"));
            return dto;
        }

        /// <summary>Stores a hero's level, experience and proficiency points.</summary>
        public HeroUserData UpdateHeroData(HeroUserData hero)
        {
            Dictionary<string, object> points = new Dictionary<string, object>();
            if (hero.Proficiencies != null)
                foreach (Proficiency p in hero.Proficiencies)
                    points[p.Type] = p.Points;
            Dictionary<string, object> d = Call("UpdateHeroData",
                Args("DefId", hero.DefId, "Level", hero.Level, "Exp", hero.Exp, "Proficiencies", points)) as Dictionary<string, object>;
            return d == null ? null : HeroUserData.FromWire(d);
        }

        /// <summary>Development only (debug console): adds to every reagent kind.</summary>
        public List<Reagent> AddReagents(int quantity)
        {
            object result;
            if (!TryCall("AddReagents", Args("Quantity", quantity), out result))
                return null;
            return Reagent.ListFromWire(result);
        }
    }
}
