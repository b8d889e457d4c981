/*
 * Enums for the build mode a builder uses and the outcome a generator build reports.
 */
using UnityEngine;

public enum BuildMode
{
    FromScratch, FromScratchOverwrite, LoadFromGenerator
}

public enum GeneratorBuildResult
{
    None, InProgress, Cancelled, Success, NanError, MismatchedLayers, 
    ZeroMaps, NullMaps, InvalidCommonality
}
