/// <summary>
/// The randomiser group a random bubble draws its colour from; each level carries one
/// ColorRandomizer per group.
/// </summary>
public enum RandomType
{
    r1 = 1, r2, r3, r4, r5, r6, r7, r8, r9, r10, r11, r12, r13, r14, r15
}

/// <summary>
/// How a randomiser group picks: a colour for each bubble, or one colour for all of the group.
/// </summary>
public enum RandomMethod
{
    each,
    all
}
