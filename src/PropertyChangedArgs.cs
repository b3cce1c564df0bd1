/*
 * Keeps one shared, read-only PropertyChangedEventArgs for each property name that view models
 * report, so raising PropertyChanged can reuse an argument instead of building one. Each field's
 * name is also the PropertyName it carries, so renaming a field changes what handlers receive, and
 * the field must stay in step with the property it stands for.
 */
using System.ComponentModel;

namespace WeldaNix
{
    /// <summary>
    /// One cached event argument per notifying property, so a change raises no new allocation.
    /// </summary>
    internal static class PropertyChangedArgs
    {
        /// <summary>
        /// nameof(Type) yields the plain string "Type", and every field below follows the same
        /// pattern.
        /// </summary>
        public static readonly PropertyChangedEventArgs Type = new PropertyChangedEventArgs(nameof(Type));
        public static readonly PropertyChangedEventArgs Client = new PropertyChangedEventArgs(nameof(Client));
        public static readonly PropertyChangedEventArgs Status = new PropertyChangedEventArgs(nameof(Status));
        public static readonly PropertyChangedEventArgs Record = new PropertyChangedEventArgs(nameof(Record));
        public static readonly PropertyChangedEventArgs PercentComplete = new PropertyChangedEventArgs(nameof(PercentComplete));
        public static readonly PropertyChangedEventArgs Messages = new PropertyChangedEventArgs(nameof(Messages));
        public static readonly PropertyChangedEventArgs SelectedMessage = new PropertyChangedEventArgs(nameof(SelectedMessage));
        public static readonly PropertyChangedEventArgs AutoStart = new PropertyChangedEventArgs(nameof(AutoStart));
        public static readonly PropertyChangedEventArgs AutoShowStatusWindow = new PropertyChangedEventArgs(nameof(AutoShowStatusWindow));
        public static readonly PropertyChangedEventArgs IsPopupNotificationEnabled = new PropertyChangedEventArgs(nameof(IsPopupNotificationEnabled));
        public static readonly PropertyChangedEventArgs Message = new PropertyChangedEventArgs(nameof(Message));
        public static readonly PropertyChangedEventArgs Timestamp = new PropertyChangedEventArgs(nameof(Timestamp));
        /// <summary>
        /// Handlers that compare PropertyName with a literal, as the tests do with "Spinner",
        /// "AutoShowStatusWindow" and "IsPopupNotificationEnabled", match these fields' text
        /// exactly.
        /// </summary>
        public static readonly PropertyChangedEventArgs Spinner = new PropertyChangedEventArgs(nameof(Spinner));
        public static readonly PropertyChangedEventArgs SpinnerIndex = new PropertyChangedEventArgs(nameof(SpinnerIndex));
    }
}
