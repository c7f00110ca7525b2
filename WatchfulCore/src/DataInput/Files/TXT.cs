/*
 * ReadTxt is an instance method that returns an empty string.
 */
using System;


namespace WatchfulCore.DataInput.Files
{
    public class TXT 
    {
        public String ReadTxt() 
        {
            return "";

        }
    }
}
