namespace Sytanex.TORTEDOR.Models.States
{
    /// <summary>
    /// What a note is kept on; a number has one set of notes per type.
    /// </summary>
    public enum NotesTypes
    {
        General,
        OnCall,
        OnHold,
        Parked,
        SpeedDial,
        CallControl,
        EntityCall,
        // The callers' other names for the same notes.
        Park = Parked,
        SPEEDDIAL = SpeedDial,
        Standard = General,
        ReadWrite = EntityCall
    }
}
