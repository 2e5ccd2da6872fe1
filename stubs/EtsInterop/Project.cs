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

        /// <summary>Adds "main/middle/sub" and the groups above it that are still missing.</summary>
        public IGroupAddress AddGroupAddress(string address, string name)
        {
            string[] parts = address.Split('/');
            if (parts.Length != 3) { throw new ArgumentException("A 3-level group address is expected: " + address, "address"); }
            MainGroup main = _mainGroups.Find(Group.Parse(parts[0], 15)) ?? (MainGroup)_mainGroups.Add(parts[0], null);
            MiddleGroups middles = (MiddleGroups)main.MiddleGroups;
            MiddleGroup middle = middles.Find(Group.Parse(parts[1], 7)) ?? (MiddleGroup)middles.Add(parts[1], null);
            return middle.GroupAddresses.Add(parts[2], name);
        }
    }

    /// <summary>What main groups, middle groups and group addresses share: a number and a name.</summary>
    public abstract class Group
    {
        private readonly int _address;

        protected Group(int address, string name)
        {
            _address = address;
            Name = name;
        }

        public int Address
        {
            get { return _address; }
        }

        public string Name { get; set; }

        internal static int Parse(string address, int maximum)
        {
            int value;
            if (address == null || !int.TryParse(address.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out value) || value > maximum)
            {
                throw new ArgumentOutOfRangeException("address", address, "Group address part must be a number from 0 to " + maximum + ".");
            }
            return value;
        }
    }

    /// <summary>The groups of one level, each number once.</summary>
    public abstract class Groups<T> : Items<T> where T : Group
    {
        private readonly int _maximum;

        protected Groups(int maximum)
        {
            _maximum = maximum;
        }

        internal T Find(int address)
        {
            return List.Find(g => g.Address == address);
        }

        protected T AddGroup(string address, Func<int, T> create)
        {
            int value = Group.Parse(address, _maximum);
            if (Find(value) != null) { throw new ArgumentException("Group " + value + " exists already.", "address"); }
            T group = create(value);
            List.Add(group);
            return group;
        }
    }

    public class MainGroups : Groups<MainGroup>, IMainGroups
    {
        public MainGroups() : base(15) { }

        public IMainGroup Add(string address, string name)
        {
            return AddGroup(address, a => new MainGroup(a, name));
        }
    }

    public class MainGroup : Group, IMainGroup
    {
        private readonly MiddleGroups _middleGroups;

        internal MainGroup(int address, string name) : base(address, name)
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

        internal MiddleGroups(MainGroup main) : base(7)
        {
            _main = main;
        }

        public IMiddleGroup Add(string address, string name)
        {
            return AddGroup(address, a => new MiddleGroup(_main, a, name));
        }
    }

    public class MiddleGroup : Group, IMiddleGroup
    {
        private readonly GroupAddresses _groupAddresses;

        internal MiddleGroup(MainGroup main, int address, string name) : base(address, name)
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

        internal GroupAddresses(MainGroup main, MiddleGroup middle) : base(255)
        {
            _main = main;
            _middle = middle;
        }

        public IGroupAddress Add(string address, string name)
        {
            return AddGroup(address, a => new GroupAddress(_main, _middle, a, name));
        }
    }

    public class GroupAddress : Group, IGroupAddress
    {
        private readonly MainGroup _main;
        private readonly MiddleGroup _middle;

        internal GroupAddress(MainGroup main, MiddleGroup middle, int address, string name) : base(address, name)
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
