// Part of the stand-in for ETS's interop assemblies (ETS, the plug-in's host program, is not in this repository):
// an in-memory ETS project holding 3-level group addresses (main 0..15 / middle 0..7 / sub 0..255).
using System;
using System.Collections;
using System.Globalization;
using EIBA.Interop.EtecDOM;

namespace EtsStandIn
{
    public class Project : IProject
    {
        private readonly MainGroups _mainGroups = new MainGroups();
        private readonly GroupAddressStyle _style;

        public Project(GroupAddressStyle style)
        {
            _style = style;
        }

        public IMainGroups MainGroups
        {
            get { return _mainGroups; }
        }

        public GroupAddressStyle GroupAddressStyle
        {
            get { return _style; }
        }

        /// <summary>The group address "main/middle/sub"; it and the groups above it are added when missing.</summary>
        public IGroupAddress AddGroupAddress(string address, string name)
        {
            string[] parts = address.Split('/');
            MainGroup main = _mainGroups.Find(Group.Parse(parts[0])) ?? (MainGroup)_mainGroups.Add(parts[0], null);
            MiddleGroups middles = (MiddleGroups)main.MiddleGroups;
            MiddleGroup middle = middles.Find(Group.Parse(parts[1])) ?? (MiddleGroup)middles.Add(parts[1], null);
            GroupAddresses addresses = (GroupAddresses)middle.GroupAddresses;
            return addresses.Find(Group.Parse(parts[2])) ?? addresses.Add(parts[2], name);
        }
    }

    /// <summary>What main groups, middle groups and group addresses share: a number.</summary>
    public abstract class Group
    {
        private readonly int _address;

        protected Group(int address)
        {
            _address = address;
        }

        public int Address
        {
            get { return _address; }
        }

        internal static int Parse(string address)
        {
            return int.Parse(address, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The groups of one level.</summary>
    public abstract class Groups<T> : Items<T> where T : Group
    {
        internal T Find(int address)
        {
            return List.Find(g => g.Address == address);
        }

        protected T AddGroup(string address, Func<int, T> create)
        {
            T group = create(Group.Parse(address));
            List.Add(group);
            return group;
        }
    }

    public class MainGroups : Groups<MainGroup>, IMainGroups
    {
        public IMainGroup Add(string address, string name)
        {
            return AddGroup(address, a => new MainGroup(a));
        }
    }

    public class MainGroup : Group, IMainGroup
    {
        private readonly MiddleGroups _middleGroups;

        internal MainGroup(int address) : base(address)
        {
            _middleGroups = new MiddleGroups(this);
        }

        public IMiddleGroups MiddleGroups
        {
            get { return _middleGroups; }
        }
    }

    public class MiddleGroups : Groups<MiddleGroup>, IMiddleGroups
    {
        private readonly MainGroup _main;

        internal MiddleGroups(MainGroup main)
        {
            _main = main;
        }

        public IMiddleGroup Add(string address, string name)
        {
            return AddGroup(address, a => new MiddleGroup(_main, a));
        }
    }

    public class MiddleGroup : Group, IMiddleGroup
    {
        private readonly GroupAddresses _groupAddresses;

        internal MiddleGroup(MainGroup main, int address) : base(address)
        {
            _groupAddresses = new GroupAddresses(main, this);
        }

        public IGroupAddresses GroupAddresses
        {
            get { return _groupAddresses; }
        }
    }

    public class GroupAddresses : Groups<GroupAddress>, IGroupAddresses
    {
        private readonly MainGroup _main;
        private readonly MiddleGroup _middle;

        internal GroupAddresses(MainGroup main, MiddleGroup middle)
        {
            _main = main;
            _middle = middle;
        }

        public IGroupAddress Add(string address, string name)
        {
            return AddGroup(address, a => new GroupAddress(_main, _middle, a));
        }
    }

    public class GroupAddress : Group, IGroupAddress
    {
        private readonly MainGroup _main;
        private readonly MiddleGroup _middle;

        internal GroupAddress(MainGroup main, MiddleGroup middle, int address) : base(address)
        {
            _main = main;
            _middle = middle;
        }

        /// <summary>"main/middle/sub".</summary>
        public override string ToString()
        {
            return _main.Address + "/" + _middle.Address + "/" + Address;
        }
    }
}
