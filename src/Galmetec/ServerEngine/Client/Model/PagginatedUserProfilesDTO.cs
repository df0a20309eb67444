using System.Collections.Generic;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>One page of a profile search.</summary>
    public class PagginatedUserProfilesDTO
    {
        public PagginatedUserProfilesDTO()
        {
            UserProfileDtos = new List<UserProfileDTO>();
        }

        public List<UserProfileDTO> UserProfileDtos { get; set; }

        /// <summary>Profiles found over all pages.</summary>
        public int TotalCount { get; set; }

        /// <summary>This page's number, from 0.</summary>
        public int Page { get; set; }

        public int ItemsOnPage { get; set; }
    }
}
