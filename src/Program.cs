/*
 * Starts the program on an STA thread by passing the command-line arguments to a
 * SingleInstanceApplicationWrapper's Run method.
 */
namespace testInterface
{
    using Microsoft.VisualBasic.ApplicationServices;
    using System;
    using System.Windows;

    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SingleInstanceApplicationWrapper wrapper = new SingleInstanceApplicationWrapper();
            wrapper.Run(args);
        }
    }
}
