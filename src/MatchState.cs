using UnityEngine;

/// <summary>
/// Match state.
/// </summary>
enum MatchState
{
    /// <summary>
    /// There is a same symbol in left and right line.
    /// </summary>
	HasSymbol = 1,
    /// <summary>
    /// There is a match in original matches of left and right line.
    /// </summary>
	HasMatch = 2,
    /// <summary>
    /// There is a match in appended matches of left and right line
    /// </summary>
	HasSymbolAndMatch = 3
}
