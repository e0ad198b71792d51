/*
 * Builds test volumes. Dossier makes a unique temporary folder holding the configuration, wavelet
 * and colour table files copied from the sample data. Ecrire writes the .ham layout, and Ouvrir
 * reads it back through CImageTroisD with the same steps as the program's open command. Reflection
 * helpers read pointer fields, call private methods and set private fields, and Nom passes paths
 * as native ANSI strings.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DImagerie;

// Volumes de test : écrits en .ham dans un dossier temporaire (avec le fichier de configuration
// et les filtres d'ondelettes des données d'exemple), puis ouverts comme le fait Fichier > Ouvrir.
static unsafe class Volumes
{
    /// <summary>
    /// Resolved five parent levels above the test binaries' folder.
    /// </summary>
    public static string DossierDonnees = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../donnees"));

    public static string Dossier()
    {
        // A GUID in N format, 32 hex digits, keeps each test's files apart.
        string dossier = Path.Combine(Path.GetTempPath(), "dimagerie-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dossier);
        foreach (string f in new[] { CImageTroisD.FICHIER_CONFIG, Module1.FICHIER_ONDELETTES, COpenGL.FICHIER_JET })
        {
            File.Copy(Path.Combine(DossierDonnees, f), Path.Combine(dossier, f));
        }
        return dossier;
    }

    // Champ pointeur privé d'un objet (la réflexion de mono ne sait pas lire ces champs).
    public static void* Champ(object objet, string nom)
    {
        System.Reflection.FieldInfo champ = objet.GetType().GetField(nom, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // The owner type together with skipVisibility lets the emitted code read a private field;
        // the pointer comes back as its IntPtr bits.
        System.Reflection.Emit.DynamicMethod lecture = new System.Reflection.Emit.DynamicMethod(nom, typeof(IntPtr), new[] { typeof(object) }, objet.GetType(), true);
        System.Reflection.Emit.ILGenerator il = lecture.GetILGenerator();
        il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        il.Emit(System.Reflection.Emit.OpCodes.Castclass, objet.GetType());
        il.Emit(System.Reflection.Emit.OpCodes.Ldfld, champ);
        il.Emit(System.Reflection.Emit.OpCodes.Ret);
        return (void*)((Func<object, IntPtr>)lecture.CreateDelegate(typeof(Func<object, IntPtr>)))(objet);
    }

    // Méthode ou champ géré privé, comme le programme les joint.
    public static object Appeler(object objet, string nom, params object[] arguments)
    {
        // GetMethod throws on an overloaded name, and an unknown name ends in a
        // NullReferenceException; Invoke wraps anything the method throws in
        // TargetInvocationException.
        return objet.GetType().GetMethod(nom, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(objet, arguments);
    }

    public static void Fixer(object objet, string nom, object valeur)
    {
        objet.GetType().GetField(nom, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(objet, valeur);
    }

    public static sbyte* Nom(string chemin)
    {
        // The copy lives in unmanaged memory and is null-terminated, the form that the readers'
        // sbyte* parameters take.
        return (sbyte*)Marshal.StringToHGlobalAnsi(chemin);
    }

    public static string Ecrire(string fichier, int l, int h, int p, Func<int, int, int, byte> voxel)
    {
        using (BinaryWriter ecrivain = new BinaryWriter(File.Create(fichier)))
        {
            // Three little-endian Int32 sizes, 12 bytes in all, then one byte per voxel with x
            // fastest; a 5 × 4 × 3 volume makes 72 bytes.
            ecrivain.Write(l); ecrivain.Write(h); ecrivain.Write(p);
            for (int z = 0; z < p; z++)
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < l; x++)
                        ecrivain.Write(voxel(x, y, z));
        }
        return fichier;
    }

    public static CImageTroisD Ouvrir(int l, int h, int p, Func<int, int, int, byte> voxel, string dossier = null)
    {
        dossier = dossier ?? Dossier();
        string fichier = Ecrire(Path.Combine(dossier, "volume.ham"), l, h, p, voxel);
        CImageTroisD volume = new CImageTroisD();
        volume.LireFichierTelbenor(Nom(fichier), new ProgressBar());
        // The folder is passed with a trailing separator, the same way RegionTests builds it.
        volume.setChemin(dossier + Path.DirectorySeparatorChar);
        volume.AllouerTexture();
        volume.preparationTexture(new ProgressBar(), 0);
        return volume;
    }
}
