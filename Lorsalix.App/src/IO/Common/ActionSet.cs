/*
 * Holds a named list of exactly four action bytes. Name changes raise a property notification
 * through the base class. Actions is an ObservableCollection, so edits to single entries can be
 * watched by observers, while swapping in a whole new list is left to subclasses.
 */
using System.Collections.Generic;
using Lorsalix.App.Common;
using System.Collections.ObjectModel;

namespace Lorsalix.App.IO.Common
{
    public class ActionSet : BasePropertyAwareObject
    {
        /// <summary>
        /// Every ActionSet has exactly this many entries; the constructor pads or cuts its input to
        /// this length.
        /// </summary>
        public const int ActionLength = 4;

        private string _Name;
        /// <summary>
        /// Gets or sets the name of action.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    SendPropertyChanged(() => Name);
                }
            }
        }

        private IList<byte> _Actions;
        /// <summary>
        /// Gets or sets the action sets.
        /// </summary>
        /// <value>
        /// The action sets.
        /// </value>
        public IList<byte> Actions
        {
            get { return _Actions; }
            protected set
            {
                if (_Actions != value)
                {
                    _Actions = value;
                    SendPropertyChanged(() => Actions);
                }
            }
        }

        public ActionSet(byte[] actions)
            : this("", actions)
        {
        }

        public ActionSet(string name, params byte[] actions)
        {
            Name = name;
            _Actions = new ObservableCollection<byte>();
            for (int i = 0; i < ActionLength; ++i)
            {
                // Missing slots get 0xFF, a value that matches no constant in Actions, and any
                // extra input bytes are ignored. Example: new ActionSet("a", 0x05) gives 05 FF FF
                // FF, and a null array gives four 0xFF bytes.
                var action = (byte)((actions == null || actions.Length <= i) ? 0xFF : actions[i]);
                _Actions.Add(action);
            }
        }

    }

}
