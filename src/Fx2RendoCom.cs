/*
 * Runs one of two executables in its own AppDomain, chosen by the first argument, and reports that
 * executable's exit code through a COM-visible entry point. "ACCS" (any case) runs FxnAccs.exe;
 * any other value runs FxnMkKmkCsv.exe. Each domain uses the given folder as its base and a
 * matching .config file. Both domains sit in static fields, are created on first use and are
 * reused by later calls. UnloadAppDomain removes only the Accs domain, so the next ACCS call
 * builds a fresh one.
 */
using System;
using System.Runtime.InteropServices;
using SELROTEC.ACLibrary.Text;

namespace SELROTEC.ACSystem.Fxn.Client
{
    /// <summary>
    /// ComVisibleとClassInterfaceNoneを入れないとアセンブリがRegAsmで作るClassIDを両方書いてしまう。
    /// （リフレクションでのプログラムのエグゼキュートは影響を受けない。）
    /// </summary>
    [Guid("7DFB01BC-4B72-491a-85E6-BF985EBE23D6")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("SELROTEC.ACSystem.Fxn.Client.Fx2RendoCom")]
    [ComVisible(true)]
    public class Fx2RendoCom : IFx2RendoCom
    {
        /// <summary>
        /// Plugin(Fxを動かせる外部プログラムをEXE,DLLにして、FallimEntryで開始番地を指定してもらう)をリフレクション機能で実行する。
        /// </summary>
        /// <param name="fxFolderName">各Fx*RendoCom.cs*.exeが格納してあるフォルダ。現System.AppDomain.CurrentDomainのベースとなるフォルダは変更できないため自作する。</param>
        /// <param name="args">PlugInOpenToolはFx2Accsで実行する場合は"ACCS",アンサーの場合は"ANS"を渡すこと</param>
        /// <returns></returns>
        public int Execute(string fxFolderName,string[] args){
            // Trailing backslashes are trimmed so each appended @"\File" path gets exactly one
            // separator: "D:\fx\\" becomes "D:\fx", and then "D:\fx\FxnAccs.exe".
            string fxFolder = fxFolderName.TrimEnd('\\');
            // args must hold at least one element, and at least four on the ACCS path because
            // args[3] is read; a null or shorter array throws here.
            if (args[0].Equals("ACCS",StringComparison.OrdinalIgnoreCase)){
                // Double quotes are removed from args[3], the argument the interface describes as
                // the csv file path, before it reaches FxnAccs.exe.
                args[3] = SSStringUtils.DeleteChar(args[3],'"');
                // ACSystem.Fxnlクライアントの実行用アプリケーションドメインの設定
                if (_accsDomain == null){
                    AppDomainSetup appDomainSetup = new AppDomainSetup();
                    appDomainSetup.ApplicationBase = fxFolder;
                    appDomainSetup.ConfigurationFile = fxFolder + @"\FxnAccs.exe.config";
                    // The domain is built only once, so a later call with a different fxFolderName
                    // still runs with the first folder and config until UnloadAppDomain clears it.
                    _accsDomain = AppDomain.CreateDomain("Fx2AccsDomain", null, appDomainSetup);
                }
                // Accsプログラム（プログラムカテゴリ；クライアント）の実行
                return _accsDomain.ExecuteAssembly(fxFolder + @"\FxnAccs.exe", AppDomain.CurrentDomain.Evidence, args);
            }

            // ACANS用のApplicationDomainは、設定していない場合のみ設定。削除していったん設定したった後はそのまま流用する。
            if (_mkKmkDomain == null){
                AppDomainSetup appDomainSetup = new AppDomainSetup();
                appDomainSetup.ApplicationBase = fxFolder; 
                appDomainSetup.ConfigurationFile = fxFolder + @"\FxnMkKmkCsv.exe.config";
                // Nothing here unloads this domain, so the folder from the first non-ACCS call
                // stays in use for the life of the process.
                _mkKmkDomain = AppDomain.CreateDomain("Fx2MkKmkCsvRendoDomain", null, appDomainSetup);
            }

            // mkKmkCsvコンポーネントの実行
            return _mkKmkDomain.ExecuteAssembly(fxFolder + @"\FxnMkKmkCsv.exe", AppDomain.CurrentDomain.Evidence, args);
        }

        /// <summary>
        /// プログラム計上/アンサーの各プログラム単位のユーザ管理状態保持用（コア）のAppDomainの破棄をおこなう。
        /// ※CalcomFx2Button.thisから、XFDLの本体データを取り出せる状態にしておくことが前提条件。
        /// </summary>
        public void UnloadAppDomain()
        {
            // With no Accs domain there is nothing to unload, so repeated calls are harmless.
            if (_accsDomain == null)
            {
                return;
            }
            // コアーの破棄
            AppDomain.Unload(_accsDomain);
            // Clearing the field makes the next ACCS call create a new domain instead of using the
            // unloaded one.
            _accsDomain = null;
            System.GC.Collect();
        }

        /// <summary>
        /// Static, so every COM-created instance in the process shares these domains.
        /// </summary>
        private static AppDomain _accsDomain = null;
        private static AppDomain _mkKmkDomain = null;
    }

    /// <summary>
    /// IFx2RendoComインターフェイスから継承したユーザオブジェクトが公開的な関数群を列挙したもの
    /// </summary>
    [Guid("CFC6F9A5-440C-4ced-A2BD-8847C509F606")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFx2RendoCom
    {
        [DispId(1)]
        /// <summary>
        /// Plugin(Fxを動かせる外部プログラムをEXE,DLLにして、FallimEntryで開始番地を指定してもらう)をリフレクション機能で実行する。
        /// </summary>
        /// <param name="fxFolderName">XFDLファイルの格納してあるフォルダパスを渡す。</param>
        /// <param name="args">args[0]：Fxrendoの種類,args[1]：pluginType,args[2]：XFDL格納場所の基点となるフォルダ,args[3]：アプリ情報を格納したcsvファイルパス
        /// 以下アンサーの場合（上記以外にはない）
        /// args[4]：アンサー帳票会社CD,args[5]：アンサー帳票会社支所CD,args[6]：アンサー帳票申請年月日,args[7]：アンサー帳票申請回数,args[8]：PDFモード,args[9]：ﾌﾟﾚﾋﾞｭｰﾓｰﾄﾞ,
        /// args[10]：個人印Boolean文字列TRUE/FALSE,args[12]：PDFMode,args[12]：PreviewMode</param>
        /// <returns></returns>
        int Execute(string fxFolderName, string[] args);

        [DispId(2)]
        /// <summary>
        /// プログラム計上/アンサーの各プログラム単位のユーザ管理状態保持用（コア）のAppDomainの破棄をおこなう。
        /// ※CalcomFx2Button.thisから、XFDLの本体データを取り出せる状態にしておくことが前提条件。
        /// </summary>
        void UnloadAppDomain();
    }
}
