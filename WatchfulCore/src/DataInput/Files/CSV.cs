/*
 * ReadCSV is a static method with no parameters and an empty body.
 */
namespace WatchfulCore.DataInput.Files
{
    public class CSV 
    {
        public static void ReadCSV() 
        {
        }
       
    }
}
