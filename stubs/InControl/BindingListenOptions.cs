// Stand-in for InControl's BindingListenOptions (InControl not available here).
using System;

namespace InControl
{
    /// <summary>How PlayerAction.ListenForBinding takes the next input pressed.</summary>
    public class BindingListenOptions
    {
        /// <summary>Kept for the game's settings; every attached controller is heard here.</summary>
        public bool IncludeUnknownControllers;
        /// <summary>Mouse buttons may become bindings.</summary>
        public bool IncludeMouseButtons;
        /// <summary>Shift/Control alone may become a binding; otherwise they only combine with the key pressed.</summary>
        public bool IncludeModifiersAsFirstClassKeys;
        /// <summary>A new binding is removed from the set's other actions.</summary>
        public bool UnsetDuplicateBindingsOnSet;
        /// <summary>0 = no limit; past it the action's oldest binding is removed.</summary>
        public uint MaxAllowedBindings;
        /// <summary>Asked first; false rejects that input (listening goes on unless the callback stops it).</summary>
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }
}
