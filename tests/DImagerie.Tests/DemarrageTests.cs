/*
 * Start-up checks: the main window's title and menus, the downward shift of CKppv's neighbour
 * list, and the module heap's malloc, free and delete.
 */
using System.Linq;
using System.Windows.Forms;
using DImagerie;
using Xunit;

public unsafe class DemarrageTests
{
    [Fact]
    public void LaFenetrePrincipaleOffreSesTroisMenus()
    {
        using (Form1 fenetre = new Form1())
        {
            Assert.Equal("Imagerie 3D", fenetre.Text);
            string[] menus = fenetre.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
            Assert.Equal(new[] { "Fichier", "Traitement", "Visualisation" }, menus);
        }
    }

    [Fact]
    public void DecalerKppvDescendLesCasesEtPerdLaDerniere()
    {
        CKppv kppv = new CKppv("a", "b", 3);
        fichCarac* ppv = (fichCarac*)Volumes.Champ(kppv, "ppv");
        for (int i = 0; i < 3; i++)
        {
            // Each entry's text is written at the start of its fichCarac structure.
            sbyte* texte = (sbyte*)(ppv + i);
            texte[0] = (sbyte)('A' + i);
            texte[1] = 0;
            ppv[i].distance = i + 0.5f;
        }
        // Shifting from slot 0 keeps slot 0, copies old slot 0 into 1 and old 1 into 2, and drops
        // old slot 2: A,B,C becomes A,A,B.
        kppv.DecalerKppv(0);
        Assert.Equal(new[] { 'A', 'A', 'B' }, Enumerable.Range(0, 3).Select(i => (char)*(sbyte*)(ppv + i)).ToArray());
        Assert.Equal(new[] { 0.5f, 0.5f, 1.5f }, Enumerable.Range(0, 3).Select(i => ppv[i].distance).ToArray());
    }

    [Fact]
    public void LeTasDonneDesBlocsSous2GoEtReprendCeuxQueLOnRend()
    {
        byte* a = (byte*)Module1.malloc(1000);
        byte* b = (byte*)Module1.malloc(1000);
        // Both blocks must have positive addresses ending below 2 GiB.
        Assert.True((long)a > 0 && (long)b + 1000 < 0x80000000L);
        a[0] = 7;
        // Premier bloc libre assez grand, la liste étant rangée par adresse : celui qu'on vient
        // de rendre ou un bloc placé avant lui, remis à zéro.
        Module1.free(a);
        byte* repris = (byte*)Module1.malloc(1000);
        Assert.True(repris <= a);
        Assert.Equal(0, repris[0]);
        Module1.delete(b);
        // Freeing with delete makes room for the 900-byte request at b or earlier.
        Assert.True((byte*)Module1.malloc(900) <= b);
    }
}
