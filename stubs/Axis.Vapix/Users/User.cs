// Stand-in for the maker's Axis.Vapix device API: an account of a device (pwdgrp.cgi).
namespace Axis.Vapix.Users
{
    public class User
    {
        public User(string name, UserGroup group, bool hasPtzAccess, string password, string comment, PrimaryUserGroup primaryUserGroup)
        {
            Name = name;
            Group = group;
            HasPtzAccess = hasPtzAccess;
            Password = password;
            Comment = comment;
            PrimaryUserGroup = primaryUserGroup;
        }

        public string Name { get; }

        public UserGroup Group { get; }

        public bool HasPtzAccess { get; }

        /// <summary>Null in lists read from a device.</summary>
        public string Password { get; }

        public string Comment { get; }

        public PrimaryUserGroup PrimaryUserGroup { get; }
    }
}
