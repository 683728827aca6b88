/*
 * Optional creation time shared by dated data objects; null when none is set.
 */
using System;

namespace DM
{
    public interface IDated
    {
        DateTime? CreationDateTime { get; set; }
    }
}
