/*
 * Tests binarisation: the configuration defaults, the menu handler applying a global threshold
 * written into the configuration file, and the Niblack local threshold. Each volume comes from a
 * voxel function, and results are read from imageNiBlack at index (z * height + y) * width + x.
 */
using System;
using System.IO;
using DImagerie;
using Xunit;

public unsafe class BinarisationTests
{
    /// <summary>
    /// Voxels 4 to 7 on every axis are 200 and all others are 40, giving a bright 4³ cube inside a
    /// 12³ volume.
    /// </summary>
    static byte Bloc(int x, int y, int z) { return (byte)(x >= 4 && x < 8 && y >= 4 && y < 8 && z >= 4 && z < 8 ? 200 : 40); }

    [Fact]
    public void LaConfigurationRemplitLesParametres()
    {
        CImageTroisD volume = Volumes.Ouvrir(2, 2, 2, (x, y, z) => 0);
        volume.LireConfig();
        // All twelve integer parameters are compared as one array in declaration order, so a
        // failure shows the whole set at once.
        Assert.Equal(new[] { 1, 16, 5, 5, 8, 2, 5, 128, 2, 4, 4, 4 }, new[] { volume.ParamDistanceHara, volume.ParamQuantificationHara, volume.ParamDimHara,
            volume.ParamDimCC, volume.ParamDimRose, volume.ParamTypeBinarisation, volume.ParamDimNiblack, volume.ParamBinarisationGlobale,
            volume.ParamNbDecompositionWavelet, volume.ParamDimWaveletNiv1, volume.ParamDimWaveletNiv2, volume.ParamDimWaveletNiv3 });
        Assert.Equal(0.2, volume.ParamK);
        Assert.Equal("haar", volume.ParamTypeWavelet);
    }

    [Fact]
    public void LeMenuBinariseAuSeuilGlobalDeLaConfiguration()
    {
        string dossier = Volumes.Dossier();
        string config = Path.Combine(dossier, CImageTroisD.FICHIER_CONFIG);
        // The configuration file is edited before the volume is opened from that folder. This
        // switches the type from 2 to 1 and lowers the global threshold from 128 to 40.
        File.WriteAllText(config, File.ReadAllText(config).Replace("TypeBinarisation=2", "TypeBinarisation=1").Replace("BinarisationGlobale=128", "BinarisationGlobale=40"));
        CImageTroisD volume = Volumes.Ouvrir(12, 12, 12, Bloc, dossier);
        using (Form1 fenetre = new Form1())
        {
            // The volume goes into the form's images3D field before the click handler is invoked
            // on it.
            Volumes.Fixer(fenetre, "images3D", volume);
            Volumes.Appeler(fenetre, "menuItemBinarisation_Click", null, EventArgs.Empty);
        }
        // Centre voxel (5,5,5) lies in the cube at 200, so it becomes 255.
        Assert.Equal(255, volume.imageNiBlack[(5 * 12 + 5) * 12 + 5]);
        // Voxel (1,1,1) is background at exactly 40, the threshold, and comes out 0, so a voxel
        // equal to the threshold is not kept.
        Assert.Equal(0, volume.imageNiBlack[(1 * 12 + 1) * 12 + 1]);
    }

    [Fact]
    public void NiblackSepareLeBlocDuFond()
    {
        CImageTroisD volume = Volumes.Ouvrir(12, 12, 12, Bloc);
        // Every voxel, including the cube's faces, must match the rule Bloc > 100.
        volume.BinarisationNiblack(3, 0.2f);
        for (int z = 0; z < 12; z++)
            for (int y = 0; y < 12; y++)
                for (int x = 0; x < 12; x++)
                    Assert.Equal(Bloc(x, y, z) > 100 ? 255 : 0, volume.imageNiBlack[(z * 12 + y) * 12 + x]);
        // Centre à 100, coins à 0, les 18 autres voisins à 200 : la moyenne est prise sur les 26
        // voisins (138), pas sur les seuls coins (0), et le centre tombe sous le seuil.
        CImageTroisD cube = Volumes.Ouvrir(3, 3, 3, (x, y, z) => (byte)(x == 1 && y == 1 && z == 1 ? 100 : (x != 1 && y != 1 && z != 1) ? 0 : 200));
        cube.BinarisationNiblack(3, 0.2f);
        // Index 13 is (1 * 3 + 1) * 3 + 1, the centre voxel.
        Assert.Equal(0, cube.imageNiBlack[13]);
    }
}
