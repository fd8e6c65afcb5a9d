/*
 * Declares a static class holding one private, get-only, pointer-sized property and no other
 * members.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WellaRia;

namespace DalroTor
{
    public static class PostProcesses
    {
        private static UIntPtr Value { get; }
    }
}
