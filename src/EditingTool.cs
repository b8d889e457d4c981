/// <summary>
/// The set of tools that the player can select during level editing,
/// which determines the result of left clicking on the tilemap
/// </summary>
public enum EditingTool
{
    SelectTool, EraserTool, Hand, AreaSelect, CloneStampTool, MaskSelect
}
