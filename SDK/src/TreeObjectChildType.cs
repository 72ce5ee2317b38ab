namespace SDK
{
    /// <summary>
    /// What a tree object takes as children. The later names are the same values under the names
    /// the plug-ins use.
    /// </summary>
    public enum TreeObjectChildType
    {
        NoChildren,
        Monitors,
        Actions,
        Attachments,

        None = NoChildren,
        MonitorsOnly = Monitors,
        ActionsOnly = Actions,
        Action = Actions,
        Required = Actions,
        Multiple = Actions,
        Proxy = Actions,
        Other = Attachments,
        MustBeAttachment = Attachments,
        Loop = Attachments,
    }
}
