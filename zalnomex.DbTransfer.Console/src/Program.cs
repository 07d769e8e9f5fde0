/*
 * Console entry point that passes the command-line arguments to DbTransfer.Program.Start and
 * returns its result as the process exit code.
 */
using zalnomex.DbTransfer;
using System;

namespace zalnomex.DbTransfer.Console
{
    public class Program
    {

        [STAThread]
        public static int Main(string[] args)
        {
            return DbTransfer.Program.Start(args, false);
        }
    }
}
