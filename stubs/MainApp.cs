// インストール済みアプリケーションとインストーラーの代わり（スタブ）。
// 自分のファイル名と引数を標準出力に書き、環境変数 BELVIREN_STUB_LOG のファイルにも追記して終わる。
// mcs -out:MainApp.exe MainApp.cs
using System;
using System.IO;
using System.Reflection;

static class MainApp
{
    static void Main(string[] args)
    {
        string line = Assembly.GetEntryAssembly().Location + " " + string.Join(" ", args);
        Console.WriteLine(line);
        string log = Environment.GetEnvironmentVariable("BELVIREN_STUB_LOG");
        if (!string.IsNullOrEmpty(log))
        {
            File.AppendAllText(log, line + "\n");
        }
    }
}
