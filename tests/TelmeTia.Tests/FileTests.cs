using System.IO.Compression;
using Windows.Storage.Pickers;
using Windows.UI.Xaml.Controls;

using static TelmeTia.Tests.Engine;

namespace TelmeTia.Tests;

public class FileTests
{
    /// <summary>
    /// Example: Err("no","1091401","writeFile参数错误") gives the Cb script that calls
    /// uexWidgetOne.cbError("no","1091401","uexFileMgr.writeFile参数错误").
    /// </summary>
    static string Err(string id, string code, string text) => Cb("uexWidgetOne.cbError", "\"" + id + "\",\"" + code + "\",\"uexFileMgr." + text + "\"");
    /// <summary>
    /// Callbacks write slashes escaped, so /tmp/ls/a is expected as \/tmp\/ls\/a.
    /// </summary>
    static string Js(string path) => path.Replace("/", "\\/");

    /// <summary>Sends the commands in order and returns the scripts they made.</summary>
    static List<string> Run(Engine engine, params string[] commands)
    {
        var root = engine.Root;
        // The count is taken first, so startup evals and those from earlier Run calls are left
        // out.
        int before = Engine.Evals(root).Count;
        foreach (var c in commands) engine.Send(root, "uex://" + c);
        return Engine.Evals(root).Skip(before).ToList();
    }

    [Fact]
    public void CreateFilesAndFoldersOnEveryScheme()
    {
        using var engine = new Engine();
        Assert.Equal(new[] { Cb("uexFileMgr.cbCreateDir", "\"d1\",2,0"), Cb("uexFileMgr.cbCreateFile", "\"f1\",2,0"),
            Cb("uexFileMgr.cbCreateFile", "\"b1\",2,0"), Cb("uexFileMgr.cbCreateFile", "\"w1\",2,0"),
            Cb("uexFileMgr.cbCreateFile", "\"u1\",2,0"), Cb("uexFileMgr.cbCreateFile", "\"f1\",2,1") },
            Run(engine, "uexFileMgr.createDir/?d1&&/docs/sub", "uexFileMgr.createFile/?f1&&/docs/sub/a.txt",
                "uexFileMgr.createFile/?b1&&box://b.txt", "uexFileMgr.createFile/?w1&&wgt://data/new/w.txt",
                "uexFileMgr.createFile/?u1&&file://u.txt", "uexFileMgr.createFile/?f1&&/docs/sub/c.txt"));
        // Every created file is empty, and missing parent folders such as data/new are made along
        // the way.
        foreach (var f in new[] { "docs/sub/a.txt", "box/b.txt", "apps/demo01/data/new/w.txt", "u.txt" })
            Assert.Equal(0, new FileInfo(Path.Combine(engine.Ls, f)).Length);
        Assert.False(File.Exists(Path.Combine(engine.Ls, "docs/sub/c.txt")));
    }

    [Fact]
    public void OpenWriteReadSeekAndClose()
    {
        using var engine = new Engine();
        string F(string cb, string args) => Cb("uexFileMgr." + cb, args);
        // Trace: writes with flag 0 then flag 1 give "hello world" plus "!!" (13 bytes), and no
        // write answers anything. readFile -1 reads everything and 3 reads "hel". After seek 6,
        // readNext 5 gives "world" and offset 11, and readPre 3 gives "lo ", the bytes just before
        // 6. readPercent 50 starts at byte 6 of 13. An empty flag-0 write empties the file (size
        // 0). The first closeFile is silent; the second errors because the id is gone.
        Assert.Equal(new[] { F("cbOpenFile", "\"1\",2,0"), F("cbReadFile", "\"1\",0,\"hello world!!\""), F("cbReadFile", "\"1\",0,\"hel\""),
            F("cbGetFileSize", "\"1\",0,13"), F("cbReadNext", "\"1\",0,\"world\""), F("cbGetReaderOffset", "\"\",2,11"),
            F("cbReadPre", "\"1\",0,\"lo \""), F("cbReadPercent", "\"1\",0,\"world\""),
            F("cbGetFilePath", "\"1\",0,\"" + Js(engine.Ls + "/apps/demo01/data/memo.txt") + "\""), F("cbGetFileSize", "\"1\",0,0"),
            Err("1", "1091801", "closeFile参数错误") },
            Run(engine, "uexFileMgr.openFile/?1&&wgt://data/memo.txt&&6", "uexFileMgr.writeFile/?1&&0&&hello world",
                "uexFileMgr.writeFile/?1&&1&&!!", "uexFileMgr.readFile/?1&&-1", "uexFileMgr.readFile/?1&&3", "uexFileMgr.getFileSize/?1",
                "uexFileMgr.seekFile/?1&&6", "uexFileMgr.readNext/?1&&5", "uexFileMgr.getReaderOffset/?1", "uexFileMgr.readPre/?1&&3",
                "uexFileMgr.readPercent/?1&&50&&5", "uexFileMgr.getFilePath/?1", "uexFileMgr.writeFile/?1&&0&&",
                "uexFileMgr.getFileSize/?1", "uexFileMgr.closeFile/?1", "uexFileMgr.closeFile/?1"));
    }

    [Fact]
    public void InspectAndDeleteByPathAndId()
    {
        using var engine = new Engine();
        Run(engine, "uexFileMgr.createDir/?d1&&/docs/sub", "uexFileMgr.createFile/?f1&&/docs/sub/a.txt");
        // Type answers are 1 for a folder and 0 for a file. isFileExistByPath on the folder
        // /docs/sub answers 0, and without an id the id slot is empty. Once f1 is deleted,
        // isFileExistByID answers 0 instead of failing, while the type and delete calls fail with
        // codes ending in 02. A missing path given to getFileTypeByPath fails with 1090601.
        Assert.Equal(new[] { Cb("uexFileMgr.cbIsFileExistByPath", "\"q1\",2,1"), Cb("uexFileMgr.cbIsFileExistByPath", "\"\",2,0"),
            Cb("uexFileMgr.cbIsFileExistById", "\"f1\",2,1"), Cb("uexFileMgr.cbGetFileTypeByPath", "\"\",2,1"),
            Cb("uexFileMgr.cbGetFileTypeByPath", "\"\",2,0"), Cb("uexFileMgr.cbGetFileTypeById", "\"\",2,1"),
            Cb("uexFileMgr.cbGetFileTypeById", "\"\",2,0"),
            Cb("uexFileMgr.cbGetFileRealPath", "\"\",0,\"" + Js(engine.Ls + "/apps/demo01/data/x.txt") + "\""),
            Cb("uexFileMgr.cbDeleteFileByID", "\"f1\",2,0"), Cb("uexFileMgr.cbIsFileExistById", "\"f1\",2,0"),
            Err("f1", "1090702", "getFileTypeByID文件不存在"), Err("f1", "1090502", "deleteFileByID文件不存在"),
            Err("", "1090402", "deleteFileByPath文件不存在"), Err("", "1090601", "getFileTypeByPath参数错误") },
            Run(engine, "uexFileMgr.isFileExistByPath/?q1&&/docs/sub/a.txt", "uexFileMgr.isFileExistByPath/?/docs/sub",
                "uexFileMgr.isFileExistByID/?f1", "uexFileMgr.getFileTypeByPath/?/docs/sub", "uexFileMgr.getFileTypeByPath/?file://docs/sub/a.txt",
                "uexFileMgr.getFileTypeByID/?d1", "uexFileMgr.getFileTypeByID/?f1", "uexFileMgr.getFileRealPath/?wgt://data/x.txt",
                "uexFileMgr.deleteFileByID/?f1", "uexFileMgr.isFileExistByID/?f1", "uexFileMgr.getFileTypeByID/?f1",
                "uexFileMgr.deleteFileByID/?f1", "uexFileMgr.deleteFileByPath/?/docs/sub/a.txt", "uexFileMgr.getFileTypeByPath/?/docs/none"));
        Assert.False(File.Exists(Path.Combine(engine.Ls, "docs/sub/a.txt")));

        File.WriteAllText(Path.Combine(engine.Ls, "docs/z.txt"), "z");
        // A file written straight to disk, never created through createFile, can still be deleted
        // by path; that delete answers 0 with an empty id.
        Assert.Equal(new[] { Cb("uexFileMgr.cbDeleteFileByPath", "\"\",2,0") }, Run(engine, "uexFileMgr.deleteFileByPath/?/docs/z.txt"));
        Assert.False(File.Exists(Path.Combine(engine.Ls, "docs/z.txt")));
    }

    [Fact]
    public void PickersCopyTheFileOrAnswerThePathsAndACancelAnswersNothing()
    {
        using var engine = new Engine();
        // The source files sit outside the engine's folders, so the copy explorer makes under
        // Ls/Tmp can be told apart from its source.
        var src = Directory.CreateTempSubdirectory("telmetia-src").FullName;
        foreach (var n in new[] { "pic.png", "a.txt", "b.txt" }) File.WriteAllText(Path.Combine(src, n), "data of " + n);
        var copy = Path.Combine(engine.Ls, "Tmp", "pic.png");
        var explorer = Cb("uexFileMgr.cbExplorer", "\"\",0,\"" + Js(copy) + "\"");
        // Each pick takes the next path from FileOpenPicker.Queue; explorer copies the file into
        // Ls/Tmp and answers the copy's path with code 0.
        FileOpenPicker.Queue.Enqueue(Path.Combine(src, "pic.png"));
        Assert.Equal(new[] { explorer }, Run(engine, "uexFileMgr.explorer/"));
        Assert.Equal("data of pic.png", File.ReadAllText(copy));

        File.WriteAllText(Path.Combine(src, "pic.png"), "new");   // a second pick of the same name replaces the copy
        FileOpenPicker.Queue.Enqueue(Path.Combine(src, "pic.png"));
        Assert.Equal(new[] { explorer }, Run(engine, "uexFileMgr.explorer/"));
        Assert.Equal("new", File.ReadAllText(copy));

        FileOpenPicker.Queue.Enqueue(Path.Combine(src, "a.txt"));
        FileOpenPicker.Queue.Enqueue(Path.Combine(src, "b.txt"));
        // multiExplorer copies nothing and answers code 1 with a JSON object mapping "0" and "1"
        // to the original paths, escaped a second time inside the string argument.
        Assert.Equal(new[] { Cb("uexFileMgr.cbMultiExplorer", "\"\",1,\"{\\\"0\\\":\\\"" + Js(src + "/a.txt") + "\\\",\\\"1\\\":\\\"" + Js(src + "/b.txt") + "\\\"}\"") },
            Run(engine, "uexFileMgr.multiExplorer/"));

        // With the queue empty, both pickers get no file and answer nothing.
        Assert.Empty(Run(engine, "uexFileMgr.explorer/", "uexFileMgr.multiExplorer/"));
        Directory.Delete(src, true);
    }

    [Fact]
    public void SecureMethodsDoNothing()
    {
        using var engine = new Engine();
        // Neither secure call answers anything or creates a file, including the createSecure call
        // that has no arguments.
        Assert.Empty(Run(engine, "uexFileMgr.openSecure/?s1&&0&&/x&&p", "uexFileMgr.createSecure/?s2&&0&&/y", "uexFileMgr.createSecure/"));
        Assert.False(File.Exists(Path.Combine(engine.Ls, "x")) || File.Exists(Path.Combine(engine.Ls, "y")));
    }

    [Fact]
    public void ZipAFolderAndAFileThenUnzipThem()
    {
        using var engine = new Engine();
        Directory.CreateDirectory(Path.Combine(engine.Ls, "docs/z/sub"));
        File.WriteAllText(Path.Combine(engine.Ls, "docs/z/a.txt"), "A");
        File.WriteAllText(Path.Combine(engine.Ls, "docs/z/sub/b.txt"), "B");
        string Zip(int r) => Cb("uexZip.cbZip", "\"\",2," + r);
        string UnZip(int r) => Cb("uexZip.cbUnZip", "\"\",2," + r);
        // Zipping a folder or a single file and unzipping the results answer 0. A missing source,
        // a missing archive, and a target that lies under the file a.txt each answer 1.
        Assert.Equal(new[] { Zip(0), UnZip(0), Zip(0), UnZip(0), Zip(1), UnZip(1), Zip(1) },
            Run(engine, "uexZip.zip/?/docs/z&&/out/z.zip", "uexZip.unzip/?/out/z.zip&&/unz", "uexZip.zip/?/docs/z/sub/b.txt&&wgt://one.zip",
                "uexZip.unzip/?wgt://one.zip&&/unz1", "uexZip.zip/?/docs/none&&/out/n.zip", "uexZip.unzip/?/out/missing.zip&&/unz2",
                "uexZip.zip/?/docs/z&&/docs/z/a.txt/z.zip"));
        using (var archive = ZipFile.OpenRead(Path.Combine(engine.Ls, "out/z.zip")))
            Assert.Equal(new[] { "a.txt", "sub/b.txt" }, archive.Entries.Select(e => e.FullName));
        Assert.Equal("A", File.ReadAllText(Path.Combine(engine.Ls, "unz/a.txt")));
        Assert.Equal("B", File.ReadAllText(Path.Combine(engine.Ls, "unz/sub/b.txt")));
        // An archive made from one file holds only that file at its root.
        Assert.Equal(new[] { Path.Combine(engine.Ls, "unz1/b.txt") }, Directory.GetFiles(Path.Combine(engine.Ls, "unz1"), "*", SearchOption.AllDirectories));
        // Failed zip and unzip calls leave no archive and no output folder.
        Assert.False(File.Exists(Path.Combine(engine.Ls, "out/n.zip")) || Directory.Exists(Path.Combine(engine.Ls, "unz2")));
    }

    [Fact]
    public void OpenModesDecideWhatTheFileAllows()
    {
        using var engine = new Engine();
        var file = Path.Combine(engine.Ls, "m.txt");
        File.WriteAllText(file, "abc");
        string Open(string id, int r) => Cb("uexFileMgr.cbOpenFile", "\"" + id + "\",2," + r);
        // Mode 1 opens for reading only: the "zz" write through r changes nothing. Reopening the
        // open id r answers 1, and mode 9 on a missing file answers 1. Modes 0, 16 and "rw" answer
        // nothing at all. A file made by createFile reads as empty and accepts a write. Mode 2
        // with write flag 1 appends.
        Assert.Equal(new[] { Open("r", 0), Open("r", 1), Open("n", 0), Open("x", 1), Cb("uexFileMgr.cbReadFile", "\"c\",0,\"\""), Open("w", 0) },
            Run(engine, "uexFileMgr.openFile/?r&&/m.txt&&1", "uexFileMgr.writeFile/?r&&0&&zz", "uexFileMgr.openFile/?r&&/m.txt&&2",
                "uexFileMgr.openFile/?n&&/m.txt&&4", "uexFileMgr.openFile/?x&&/none.txt&&9", "uexFileMgr.openFile/?z&&/m.txt&&0",
                "uexFileMgr.openFile/?z&&/m.txt&&16", "uexFileMgr.openFile/?z&&/m.txt&&rw", "uexFileMgr.createFile/?c&&/c.txt",
                "uexFileMgr.readFile/?c&&-1", "uexFileMgr.writeFile/?c&&0&&x", "uexFileMgr.openFile/?w&&/m.txt&&2",
                "uexFileMgr.writeFile/?w&&1&&d").Where(e => !e.Contains("cbCreateFile")));
        // "abc" plus the appended "d"; the write through the read-only id did not land.
        Assert.Equal("abcd", File.ReadAllText(file));
        Assert.Equal("x", File.ReadAllText(Path.Combine(engine.Ls, "c.txt")));
    }

    [Fact]
    public void PathSchemesResolveUnderTheirFolders()
    {
        using var engine = new Engine();
        string Real(string path) => Cb("uexFileMgr.cbGetFileRealPath", "\"\",0,\"" + Js(path) + "\"");
        Assert.Equal(new[] { Real(engine.Ls + "/a/x"), Real(engine.Ls + "/a/x"), Real(engine.Ls + "/apps/demo01/a/x"),
            Real(engine.Ls + "/box/a/x"), Real(engine.Ls + "/widgets/a/x"), Real(engine.Pkg + "/a/x"),
            Real(engine.Pkg + "/widget/wgtRes/a/x"), Real("http://h/a/x") },
            Run(engine, "uexFileMgr.getFileRealPath/?/a/x", "uexFileMgr.getFileRealPath/?file://a/x", "uexFileMgr.getFileRealPath/?wgt://a/x",
                "uexFileMgr.getFileRealPath/?box://a/x", "uexFileMgr.getFileRealPath/?wgts://a/x", "uexFileMgr.getFileRealPath/?ms-appx:///a/x",
                "uexFileMgr.getFileRealPath/?res://a/x", "uexFileMgr.getFileRealPath/?http://h/a/x"));
    }

    [Fact]
    public void ReadsClampAtTheEndsAndNeverSplitACharacter()
    {
        using var engine = new Engine();
        File.WriteAllText(Path.Combine(engine.Ls, "u.txt"), "a\u00e9b");   // bytes 61 C3 A9 62
        string F(string cb, string text) => Cb("uexFileMgr." + cb, "\"1\",0,\"" + text + "\"");
        // Byte counts never cut é apart. readNext 2 at offset 0 would split C3 A9, so it answers
        // only "a"; the next readNext 2 answers "é"; readNext 5 clamps to the one byte "b";
        // readNext 1 at the end answers nothing. readPre 10 clamps at the start, giving "aé", and
        // readFile 2 gives "a". readPercent 50 of 4 bytes lands at byte 2, inside é, and the
        // answer starts at "b".
        Assert.Equal(new[] { Cb("uexFileMgr.cbOpenFile", "\"1\",2,0"), F("cbReadNext", "a"), F("cbReadNext", "\u00e9"), F("cbReadNext", "b"),
            F("cbReadPre", "a\u00e9"), Cb("uexFileMgr.cbGetReaderOffset", "\"\",2,3"), F("cbReadFile", "a\u00e9b"), F("cbReadFile", "a"), F("cbReadPercent", "b") },
            Run(engine, "uexFileMgr.openFile/?1&&/u.txt&&1", "uexFileMgr.readNext/?1&&2", "uexFileMgr.readNext/?1&&2", "uexFileMgr.readNext/?1&&5",
                "uexFileMgr.readNext/?1&&1", "uexFileMgr.readPre/?1&&10", "uexFileMgr.getReaderOffset/?1", "uexFileMgr.readFile/?1&&10",
                "uexFileMgr.readFile/?1&&2", "uexFileMgr.readPercent/?1&&50&&10"));
    }

    [Fact]
    public void UnknownIdsAnswerTheirErrors()
    {
        using var engine = new Engine();
        // Every id call on an unknown id answers cbError with its own code ending in 01, except
        // seekFile, which answers nothing. isFileExistByID fails here, whereas for a deleted id it
        // answered 0.
        Assert.Equal(new[] { Err("no", "1091401", "writeFile参数错误"), Err("no", "1091501", "readFile参数错误"),
            Err("no", "1091601", "getFileSize参数错误"), Err("no", "1091701", "getFilePath参数错误"), Err("no", "1091901", "getReaderOffset参数错误"),
            Err("no", "1090901", "isFileExistByID参数错误"), Err("no", "1090701", "getFileTypeByID参数错误"), Err("no", "1090501", "deleteFileByID参数错误") },
            Run(engine, "uexFileMgr.writeFile/?no&&0&&x", "uexFileMgr.readFile/?no&&-1", "uexFileMgr.getFileSize/?no", "uexFileMgr.getFilePath/?no",
                "uexFileMgr.getReaderOffset/?no", "uexFileMgr.seekFile/?no&&1", "uexFileMgr.isFileExistByID/?no", "uexFileMgr.getFileTypeByID/?no",
                "uexFileMgr.deleteFileByID/?no"));
    }

    [Fact]
    public void UnzipSkipsUnsafeEntriesAndFailsOnACorruptArchive()
    {
        using var engine = new Engine();
        // Builds an archive with a plain file, a parent-escaping name, a rooted name, a
        // drive-relative name, a directory entry and a nested file; each file entry's content is
        // its own name.
        using (var archive = ZipFile.Open(Path.Combine(engine.Ls, "u.zip"), ZipArchiveMode.Create))
            foreach (var name in new[] { "ok.txt", "../evil.txt", "/abs.txt", "c:x.txt", "dir/", "d/in.txt" })
                if (!name.EndsWith("/")) using (var w = new StreamWriter(archive.CreateEntry(name).Open())) w.Write(name); else archive.CreateEntry(name);
        File.WriteAllText(Path.Combine(engine.Ls, "bad.zip"), "not a zip");
        // The valid archive answers 0 and the corrupt one answers 1; zip without a target and
        // unzipWithPassword answer nothing.
        Assert.Equal(new[] { Cb("uexZip.cbUnZip", "\"\",2,0"), Cb("uexZip.cbUnZip", "\"\",2,1") },
            Run(engine, "uexZip.unzip/?/u.zip&&/x/out", "uexZip.unzip/?/bad.zip&&/y", "uexZip.zip/?/u.zip", "uexZip.unzipWithPassword/?/u.zip&&/z&&p"));
        // Only ok.txt and d/in.txt exist anywhere under x, so ../evil.txt (which would land
        // directly in x) and the rooted and drive-relative entries were skipped.
        Assert.Equal(new[] { "d/in.txt", "ok.txt" }, Directory.GetFiles(Path.Combine(engine.Ls, "x"), "*", SearchOption.AllDirectories)
            .Select(f => Path.GetRelativePath(Path.Combine(engine.Ls, "x/out"), f)).Order());
        Assert.Equal("d/in.txt", File.ReadAllText(Path.Combine(engine.Ls, "x/out/d/in.txt")));
        // unzipWithPassword created no output folder.
        Assert.False(Directory.Exists(Path.Combine(engine.Ls, "z")));
    }
}
