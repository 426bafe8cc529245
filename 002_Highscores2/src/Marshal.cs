/*
 * Declares named overloads for DateTime, string, int and bool, each taking the value by ref so one
 * call can read or replace it.
 */
using System;

namespace Highscores2
{
    public interface Marshal
    {
        void Marshal(string name, ref DateTime date);
        void Marshal(string name, ref string txt);
        void Marshal(string name, ref int val);
        void Marshal(string name, ref bool net);
    }
}
