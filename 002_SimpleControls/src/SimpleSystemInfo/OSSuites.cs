/*
 * Suite flags that can be combined bitwise. Each member is its own power of two from 1 to 2048,
 * and None is zero.
 */
using System;

namespace SimpleControls.SimpleSystemInfo
{
    [Flags]
    public enum OSSuites
    {
        None = 0,
        SmallBusiness = 1,
        Enterprise = 2,
        BackOffice = 4,
        Communications = 8,
        Terminal = 16,
        SmallBusinessRestricted = 32,
        EmbeddedNT = 64,
        Datacenter = 128,
        SingleUserTS = 256,
        Personal = 512,
        Blade = 1024,
        EmbeddedRestricted = 2048,
    }
}
