/*
 * Keeps a grayscale volume as one byte per voxel at index x + largeur*(y + hauteur*z) in image.
 * From it, the code derives more volumes of the same size (binary 0/255, autocorrelation, FFT
 * magnitude and phase) and texture features computed by native objects from Module1. Data enters
 * through the constructors, ChargerImage, CalculNdgVol or the row-filtering path. Analysis methods
 * read image and write either their own buffers or the shared caracterisation vector.
 * allocationMethodeTexture builds the structures that the windowed per-voxel feature methods later
 * reuse. preparationTexture copies a chosen buffer into image and then resamples slices into
 * 256x256 RGB textures.
 */
using System;

namespace DImagerie
{
    public partial class CImageTroisD
    {

        public bool binarisationWithConfig;

        private unsafe Coord3D* tempCroissanceRegion;
        /// <summary>
        /// Path handed to lireFiltre by the wavelet methods, so setChemin has to run before
        /// waveletDecomposition or waveletDecompositionComplete.
        /// </summary>
        private string chemin;
        public unsafe CMaillageTriangleChRegion* maillage;

        public int ParamDistanceHara;
        public int ParamQuantificationHara;
        public int ParamDimHara;
        public int ParamDimCC;
        public int ParamDimRose;
        public int ParamTypeBinarisation;
        public double ParamK;
        public int ParamDimNiblack;
        public int ParamBinarisationGlobale;
        public string ParamTypeWavelet;
        public int ParamNbDecompositionWavelet;
        public int ParamDimWaveletNiv1, ParamDimWaveletNiv2, ParamDimWaveletNiv3;


        /// <summary>
        /// Header block of 48 bytes, filled one field at a time by LectureParamImgAtys; the shorts
        /// at byte offsets 34 and 32 become largeur and hauteur.
        /// </summary>
        private unsafe ParamImgAtys* paramAtys;
        /// <summary>
        /// getInfoAtys returns a pointer 447 bytes into this block, so it must point at a loaded
        /// header before that call.
        /// </summary>
        private unsafe EnteteAtys* patient;
        /// <summary>
        /// Raw 16-bit samples of one slice, row-major with largeur per row. FiltrePasseHaut reads
        /// them and leaves its first pass in ImgFiltreX and its second in ImgFiltreY.
        /// RedressementNumerique turns ImgFiltreY into ImgRedress, and Rotate90 writes that into
        /// image. All four must hold largeur*hauteur elements before FiltrePasseHaut runs.
        /// </summary>
        private unsafe short* ImgBrute;
        private unsafe float* ImgFiltreX;
        private unsafe float* ImgFiltreY;
        private unsafe float* ImgRedress;


        private System.Windows.Forms.Form fenetre;

        private string OriginPath;
        /// <summary>
        /// Width is the fastest-varying axis of every volume buffer. RedressementNumerique narrows
        /// it while Rotate90 runs and restores it afterwards.
        /// </summary>
        public int largeur, hauteur;
        public int profondeur;
        /// <summary>
        /// Slice at which CalculNdg and attributeColor place a loaded 2D picture, so it must be set
        /// before each ChargerImage call when a stack is built slice by slice.
        /// </summary>
        public int indZ;
        /// <summary>
        /// Native mirror of image rebuilt by the parameterless CimageTroisDtoCimage3D. The
        /// parameterless Cimage3DtoCimageTroisD reads it back and expects its dimensions to match
        /// largeur, hauteur and profondeur.
        /// </summary>
        public unsafe CImage3D* VolumeData;

        public unsafe CImage3D* imjuTemp;
        public unsafe Wavelet* wavelet;

        /// <summary>
        /// When 1, ChargerImage fills imR, imG and imB, and the plain texture builders read those
        /// channels instead of image. The binary, FFT, phase, autocorrelation and segmented
        /// builders always read gray values.
        /// </summary>
        public int rgb; //1 rgb,0 ndg;

        public unsafe byte* imR;
        public unsafe byte* imG;
        public unsafe byte* imB;
        /// <summary>
        /// Working volume read by the analysis methods. Methods such as CopierImageCourante,
        /// CalculNdgVol, ChargerImage, Rotate90, reCopie, MoveIntensity, Cimage3DtoCimageTroisD and
        /// the in-place autocorrelation of runRose overwrite it.
        /// </summary>
        public unsafe byte* image;
        /// <summary>
        /// Reference copy that CopierImageCourante(0) puts back into image, discarding any change
        /// made to image since; CalculNdgVol refreshes it.
        /// </summary>
        public unsafe byte* imageOriginal;
        /// <summary>
        /// Binary result (0 or 255 per voxel) of the latest Binarisation, BinarisationNiblack or
        /// PreparationMultiCC call. The connected-component methods read it, so one of those must
        /// run first.
        /// </summary>
        public unsafe byte* imageNiBlack;
        public unsafe byte* imageAutocorrelation;

        public unsafe byte* imageFFT;
        public unsafe byte* imagePhase;
        public unsafe byte* imageSegmente;

        /// <summary>
        /// Thirteen (theta, gamma) integer pairs in 104 bytes. ComputeRose reallocates it and
        /// initDirection fills it, in the same order CalculeIndColor uses.
        /// </summary>
        public unsafe Val2* direction;
        /// <summary>
        /// Direction rose of 180 rows of 360 ints (259200 bytes). The sum for angle theta (row, 0
        /// to 179) and angle gamma (column, 0 to 359) sits at byte offset theta*1440 + gamma*4.
        /// </summary>
        public unsafe int* rose;
        public float MoyRose;
        public float DirMaxRose;
        public float valMaxRose;
        public float CoeffDirection;

        /// <summary>
        /// FFT work buffers for Autocorrelation2, each of dimRose^3 complex values of 16 bytes,
        /// sized by the rose branch of allocationMethodeTexture; tempModule holds the same count of
        /// doubles. A window passed to runRose3 must not exceed that voxel count.
        /// </summary>
        public unsafe FftwComplex* spatial;
        public unsafe FftwComplex* frequency;
        public unsafe double* tempModule;

        /// <summary>
        /// tabdir gets room for 13 ints when the rose is prepared. indColor holds the 13 direction
        /// scores from CalculeIndColor, scaled so the largest becomes 255.
        /// </summary>
        public unsafe int* tabdir;
        public unsafe int* indColor;
        /// <summary>
        /// Number of 92-byte Cvecto records that normalisationCaracteristiques walks, starting at
        /// caracterisation.
        /// </summary>
        private int nbCaracterisations;
        /// <summary>
        /// Feature vector that getCaracteristiques fills from the Haralick or component object that
        /// ran last. The constructors always create one, so feature methods can write into it at
        /// once.
        /// </summary>
        public unsafe Cvecto* caracterisation;
        public unsafe ComposanteConnexe* compCC;
        /// <summary>
        /// Table of nbResolutionCC component pointers, one per threshold, built by
        /// PreparationMultiCC and stored as 4-byte int slots.
        /// </summary>
        public unsafe ComposanteConnexe** compCCMulti;
        public int nbResolutionCC;
        /// <summary>
        /// Table of one pointer per voxel. allocationMethodeTexture stores a freshly allocated
        /// float vector in each slot, so the table must already have largeur1*hauteur1*profondeur1
        /// slots when that method runs.
        /// </summary>
        private unsafe float** caracvHara;

        /// <summary>
        /// Bitmap shared by getImageZ, getImageX, getImageY and Binarisation2D. Each call disposes
        /// the previous one, so a caller must finish with a returned Bitmap, or clone it, before
        /// the next call.
        /// </summary>
        private System.Drawing.Bitmap imgTemp;

        /// <summary>
        /// One texture pointer per Z slice; imageOpenGlX holds one per x plane and imageOpenGlY one
        /// per y plane. Each texture is 256*256*3 bytes, allocated once by AllouerTexture and
        /// filled by preparationTexture.
        /// </summary>
        private unsafe byte** imageOpenGlZ;
        private unsafe byte** imageOpenGlX;
        private unsafe byte** imageOpenGlY;

        /// <summary>
        /// Accumulating co-occurrence object. CalculeFeatureHaralick rebuilds it empty;
        /// allocationMethodeTexture builds it over the whole image with a sliding window for
        /// CalculeFeatureHaralick2.
        /// </summary>
        public unsafe CCooccurrence* HaralickFeaturesMatrix;


        public unsafe float* temp;
        public unsafe float* sous;
        public unsafe float* moyen;

        public unsafe float** caracTrans;
        public unsafe float** matriceCovariance;

        /// <summary>
        /// Float volume rescaled and clipped in place by normaliseFctHaut.
        /// </summary>
        public unsafe float* fctHaut;
        
        /// <summary>
        /// Sets the path that the wavelet methods pass to lireFiltre.
        /// </summary>
        public void setChemin(string val)
        {chemin = val;}

        /// <summary>
        /// Builds a Hough object over image from the parameter 128 and the three dimensions, runs
        /// calculer on it, then tears it down; no pointer to it is kept in this instance.
        /// </summary>
        public unsafe void CalculeHough()
        {
            Hough* houghPlane;
            // Allocation pattern used across the class: Module1.@new returns raw memory and
            // construire initialises it. If construire throws, the raw block is deleted and the
            // exception rethrown, so the block is not left behind. A null block yields a null
            // object.
            Hough* houghPlane2 = (Hough*)Module1.@new(32U);
            try
            {
                houghPlane = houghPlane2 != null ? Module1.construire(houghPlane2, 128, image, largeur, hauteur, profondeur) : null;
            }
            catch
            {
                Module1.delete(houghPlane2);
                throw;
            }
            // The computation runs between construction and teardown; the object exists only for
            // this call.
            Module1.calculer(houghPlane);
            if (houghPlane != null)
            {
                // detruire runs the object's teardown before delete releases its memory; swapping
                // them would tear down memory already released.
                Module1.detruire(houghPlane);
                Module1.delete(houghPlane);
            }
        }


        /** Evenement : Creation de l'image 3d aux dimensions données
         *  sortie : 
         *  Allocation de : image
         *                  imageOriginal
         *                  imR
         *                  imG
         *                  imB
         */
        unsafe public CImageTroisD(int largeur, int hauteur, int profondeur)
        {
            // Pointers not allocated here stay null so later methods can test them. Spectra,
            // autocorrelation, binary and texture buffers are created on demand by the methods
            // that fill them.
            this.compCCMulti = null;
            this.binarisationWithConfig = false;
            this.wavelet = null;
            this.imageSegmente = null;
            this.imageFFT = null;
            this.imageAutocorrelation = null;
            this.spatial = null;
            this.frequency = null;
            this.tempModule = null;
            this.tabdir = null;
            this.largeur = largeur;
            this.hauteur = hauteur;
            this.profondeur = profondeur;
            // Voxel count in unsigned arithmetic: 256 x 256 x 100 gives 6,553,600, the byte size
            // of each of the five volumes allocated next.
            uint taille = (uint)largeur * (uint)hauteur * (uint)profondeur;

            this.imageOriginal =(byte*)Module1.newTableau(taille);
            this.image =(byte*) Module1.newTableau(taille);
            this.imR = (byte*)Module1.newTableau(taille);
            this.imG =(byte*) Module1.newTableau(taille);
            this.imB = (byte*)Module1.newTableau(taille);
            this.ImgRedress = null;
            this.ImgFiltreX = null;
            this.ImgFiltreY = null;
            this.paramAtys = null;
            this.patient = null;
            this.compCC = null;
            this.imageNiBlack = null;
            // Sized like one Z slice, so the first getImageZ, getImageX or getImageY call has a
            // Bitmap to dispose.
            this.imgTemp = new System.Drawing.Bitmap(largeur, hauteur);
            this.imageOpenGlZ = null;
            this.imageOpenGlY = null;
            this.imageOpenGlX = null;
            Cvecto* vecteur;
            // caracterisation gets its 92-byte Cvecto now, so feature methods can fill it without
            // allocating.
            Cvecto* memoireVecteur = (Cvecto*)Module1.@new(92U);
            try
            {
                vecteur = memoireVecteur != null ? Module1.construire(memoireVecteur) : null;
            }
            catch
            {
                Module1.delete(memoireVecteur);
                throw;
            }
            this.caracterisation = vecteur;
            this.HaralickFeaturesMatrix = null;
            this.rose = null;
            this.direction = null;
            this.VolumeData = null;
            this.indColor = null;
        }

        /** Evenement : Creation d'une image 3d vide
         */
        unsafe public CImageTroisD()
        {
            // Leaves largeur, hauteur and profondeur at 0. ChargerImage reads largeur 0 as an
            // unsized volume and allocates from the first picture. That allocation multiplies by
            // profondeur, so profondeur must be given a value before that call.
            this.compCCMulti = null;
            this.binarisationWithConfig = false;
            this.wavelet = null;
            this.image = null;
            this.imageOriginal = null;
            this.imageSegmente = null;
            this.imageFFT = null;
            this.imageAutocorrelation = null;
            this.compCC = null;
            this.imageNiBlack = null;
            this.imageOpenGlZ = null;
            this.imageOpenGlY = null;
            this.imageOpenGlX = null;
            Cvecto *vecteur;
            Cvecto *memoireVecteur = (Cvecto *)Module1.@new(92U);
            try
            {
                vecteur = memoireVecteur != null ? Module1.construire(memoireVecteur) : null;
            }
            catch
            {
                Module1.delete(memoireVecteur);
                throw;
            }
            this.caracterisation = vecteur;
            this.HaralickFeaturesMatrix = null;
            // imgTemp stays null here, so the Bitmap getters need ChargerImage to have created it
            // first.
            this.imgTemp = null;
            this.rose = null;
            this.direction = null;
            this.VolumeData = null;
            this.indColor = null;
            this.patient = null;
            this.paramAtys = null;
            this.ImgFiltreX = null;
            this.ImgFiltreY = null;
            this.ImgRedress = null;
            this.spatial = null;
            this.frequency = null;
            this.tempModule = null;
            this.tabdir = null;
            this.imR = null;
            this.imG = null;
            this.imB = null;
        }


        /* Retourne la largeur de l'image 3D*/
        public int getLargeur()
        {
            return largeur;
        }

        /* Retourne la profondeur de l'image 3D*/
        public int getProfondeur()
        {
            return profondeur;
        }

        /* Retourne la hauteur de l'image 3D*/
        public int getHauteur()
        {
            return hauteur;
        }

        /* Retourne le tableau en profondeur*/
        unsafe public byte* getTabZ(int ind)
        {
            // Reads slot ind of the Z texture table (4 bytes per slot) and turns it back into a
            // pointer. Valid only after AllouerTexture and for ind in 0..profondeur-1; getTabX and
            // getTabY follow the same rule with largeur and hauteur.
            return (byte*)*(int*)((int)imageOpenGlZ + ind * 4);
        }
        /* Retourne le tableau en Largeur*/
        unsafe public byte* getTabX(int ind)
        {
            return (byte*)*(int*)((int)imageOpenGlX + ind * 4);
        }
        /* Retourne le tableau en Hauteur*/
        unsafe public byte* getTabY(int ind)
        {
            return (byte*)*(int*)((int)imageOpenGlY + ind * 4);
        }

        unsafe public Cvecto* getCaracterisation()
        {
            return caracterisation;
        }

        public int getNbCaracterisation()
        {
            return nbCaracterisations;
        }
        /* Retourne le chemin de l'image depart*/
        public string getOriginPath()
        {
            return OriginPath;
        }

        /** Evenement : Prepare l'affichage volumique
*  entrée :int choix = 0 -> image originale
*                =1 -> image binaire
*                =2 -> autocorrelation
*                =3 -> spectre FFT
*                =4 -> image segmentee
*                autre -> phase FFT
*  sortie : chargement de imageOpenGlZ
               chargement de imageOpenGlY
               chargement de imageOpenGlX
*/
        unsafe public void preparationTexture(System.Windows.Forms.ProgressBar barre, int choix)
        {
            // The bar counts one step per Z slice, x plane and y plane: a 256 x 256 x 64 volume
            // gives 576 steps, and prof reaches that value on the last plane.
            barre.Maximum = largeur + hauteur + profondeur;
            int p;
            int prof = 0;
            barre.Value = 0;

            // Copies the chosen buffer into image first, so for choix 0 any edit made to image
            // since the last restore is discarded. Values above 4 copy nothing and fall to the
            // phase builders. The texture tables must already exist through AllouerTexture.
            CopierImageCourante(choix);


            p = 0;
            if (p < profondeur)
            {
                do
                {
                    // Each builder resamples Z slice p of its own buffer into the texture whose
                    // pointer sits in slot p. Only case 0 reads image, or imR, imG and imB when
                    // rgb is 1.
                    switch (choix)
                    {
                        case 0:
                            this.getImageOpenGlZ(p, (byte*)*(int*)((int)imageOpenGlZ + p * 4));
                            break;
                        case 1:
                            this.getImageBinaireOpenGlZ(p, (byte*)*(int*)((int)imageOpenGlZ + p * 4));
                            break;
                        case 2:
                            this.getImageAutocorrelationOpenGlZ(p, (byte*)*(int*)((int)imageOpenGlZ + p * 4));
                            break;
                        case 3:
                            this.getImageFFTOpenGlZ(p, (byte*)*(int*)((int)imageOpenGlZ + p * 4));
                            break;
                        case 4:
                            this.getImageSegmenteOpenGlZ(p, (byte*)*(int*)((int)imageOpenGlZ + p * 4));
                            break;

                        default:
                            this.getImageFFTPhaseOpenGlZ(p, (byte*)*(int*)((int)imageOpenGlZ + p * 4));
                            break;
                    }
                    prof = prof + 1;
                    barre.Value = prof;
                    p = p + 1;
                }
                while (p < profondeur);
            }
            int l;


            l = 0;
            if (l < largeur)
            {
                do
                {
                    // Same dispatch for the planes of constant x; these textures run depth across
                    // and height down.
                    switch (choix)
                    {
                        case 0:
                            this.getImageOpenGlX(l, (byte*)*(int*)((int)imageOpenGlX + l * 4));
                            break;
                        case 1:
                            this.getImageBinaireOpenGlX(l, (byte*)*(int*)((int)imageOpenGlX + l * 4));
                            break;
                        case 2:
                            this.getImageAutocorrelationOpenGlX(l, (byte*)*(int*)((int)imageOpenGlX + l * 4));
                            break;
                        case 3:
                            this.getImageFFTOpenGlX(l, (byte*)*(int*)((int)imageOpenGlX + l * 4));
                            break;
                        case 4:
                            this.getImageSegmenteOpenGlX(l, (byte*)*(int*)((int)imageOpenGlX + l * 4));
                            break;
                        default:
                            this.getImageFFTPhaseOpenGlX(l, (byte*)*(int*)((int)imageOpenGlX + l * 4));
                            break;
                    }
                    prof = prof + 1;
                    barre.Value = prof;
                    l = l + 1;
                }
                while (l < largeur);
            }
            int y;


            y = 0;
            if (y < hauteur)
            {
                do
                {
                    // Same dispatch for the planes of constant y; these textures run width across
                    // and depth down.
                    switch (choix)
                    {
                        case 0:
                            this.getImageOpenGlY(y, (byte*)*(int*)((int)imageOpenGlY + y * 4));
                            break;
                        case 1:

                            this.getImageBinaireOpenGlY(y, (byte*)*(int*)((int)imageOpenGlY + y * 4));
                            break;
                        case 2:

                            this.getImageAutocorrelationOpenGlY(y, (byte*)*(int*)((int)imageOpenGlY + y * 4));
                            break;
                        case 3:

                            this.getImageFFTOpenGlY(y, (byte*)*(int*)((int)imageOpenGlY + y * 4));
                            break;
                        case 4:

                            this.getImageSegmenteOpenGlY(y, (byte*)*(int*)((int)imageOpenGlY + y * 4));
                            break;
                        default:

                            this.getImageFFTPhaseOpenGlY(y, (byte*)*(int*)((int)imageOpenGlY + y * 4));
                            break;
                    }
                    prof = prof + 1;
                    barre.Value = prof;
                    y = y + 1;
                }
                while (y < hauteur);
            }
        }

        /** Evenement : Allocation des textures openGL
    *  sortie : allocation de imageOpenGlZ, imageOpenGlX et imageOpenGlY
    */
        unsafe public void AllouerTexture()
        {
            // Runs only while no table exists, so a second call keeps the first textures even if
            // the dimensions have changed since.
            if ((this.imageOpenGlX == null) && (this.imageOpenGlY == null) && (this.imageOpenGlZ == null))
            {
                int z, x, y;
                // One 4-byte pointer slot per slice: profondeur 64 gives a 256-byte table.
                this.imageOpenGlZ =(byte**) Module1.newTableau((uint)profondeur * 4U);
                z = 0;
                if (z < profondeur)
                {
                    do
                    {
                        // 196608 bytes is 256 * 256 * 3, one RGB texel for each of the 256x256
                        // positions the builders write.
                        byte* texture = (byte*)Module1.newTableau(196608U);
                        *(int*)(((int)this.imageOpenGlZ + (z * 4))) =(int) texture;
                        z = z + 1;
                    }
                    while (z < profondeur);
                }
                // The x table gets one texture per column plane and the y table, below, one per
                // row plane, each of the same 196608 bytes.
                this.imageOpenGlX = (byte **) Module1.newTableau((uint)largeur * 4U);
                x = 0;
                if (x < largeur)
                {
                    do
                    {
                        byte* texture = (byte*)Module1.newTableau(196608U);
                        *(int*)(((int)this.imageOpenGlX + (x * 4))) = (int)texture;
                        x = x + 1;
                    }
                    while (x < largeur);
                }
                this.imageOpenGlY =(byte**) Module1.newTableau((uint)hauteur * 4U);
                y = 0;
                if (y < hauteur)
                {
                    do
                    {
                        byte* texture = (byte*)Module1.newTableau(196608U);
                        *(int*)(((int)this.imageOpenGlY + (y * 4))) =(int) texture;
                        y = y + 1;
                    }
                    while (y < hauteur);
                }
            }
        }

        /* Copie dans image l'image active (0 : image originale, 1 NiBlack, 2 Autocorrelation, 3 FFT, 4 segmentee) */
        unsafe public void CopierImageCourante(int indice)
        {
            // Each case copies profondeur*hauteur*largeur bytes from its source into image, so the
            // source must be allocated with that size. Any other indice leaves image untouched.
            switch (indice)
            {
                case 0:
                    int k;
                    k = 0;
                    if (k < (profondeur * hauteur * largeur))
                    {
                        do
                        {
                            *(byte*)(((int)image + k)) = *(byte*)(((int)imageOriginal + k));
                            k = k + 1;
                        }
                        while (k < (profondeur * hauteur * largeur));
                    }
                    break;
                case 1:
                    int j;
                    j = 0;
                    if (j < (profondeur * hauteur * largeur))
                    {
                        do
                        {
                            *(byte*)(((int)image + j)) = *(byte*)(((int)imageNiBlack + j));
                            j = j + 1;
                        }
                        while (j < (profondeur * hauteur * largeur));
                    }
                    break;
                case 2:
                    int i;
                    i = 0;
                    if (i < (profondeur * hauteur * largeur))
                    {
                        do
                        {
                            *(byte*)(((int)image + i)) = *(byte*)(((int)imageAutocorrelation + i));
                            i = i + 1;
                        }
                        while (i < (profondeur * hauteur * largeur));
                    }
                    break;
                case 3:
                    int l;
                    l = 0;
                    if (l < (profondeur * hauteur * largeur))
                    {
                        do
                        {
                            *(byte*)(((int)image + l)) = *(byte*)(((int)imageFFT + l));
                            l = l + 1;
                        }
                        while (l < (profondeur * hauteur * largeur));
                    }
                    break;
                case 4:
                    int m;
                    m = 0;
                    if (m < (profondeur * hauteur * largeur))
                    {
                        do
                        {
                            *(byte*)(((int)image + m)) = *(byte*)(((int)imageSegmente + m));
                            m = m + 1;
                        }
                        while (m < (profondeur * hauteur * largeur));
                    }
                    break;
            }
        }

        /** Evenement : Transformation du tableau 3d en image 2D 
*  entrée :int ind = le numero du tableau à transformer
*                
*/
        unsafe public System.Drawing.Bitmap getImageZ(int ind)
        {
            System.Drawing.Color c1;

            int w, h, number, t, f;


            // Disposes the previous result first, so a Bitmap returned by an earlier call is no
            // longer usable.
            imgTemp.Dispose();
            imgTemp = new System.Drawing.Bitmap(largeur, hauteur);

            f = largeur;
            // t is the start of slice ind: with largeur 4 and hauteur 3, slice 2 starts at 24, and
            // pixel (1, 2) reads byte 24 + 1 + 4*2 = 33.
            t = (hauteur * f * ind);
            w = 0;
            if (w < f)
            {
                do
                {
                    h = 0;
                    if (h < hauteur)
                    {
                        do
                        {
                            number = *(byte*)(((int)image + w + t + (largeur * h)));
                            // The gray value is repeated in red, green and blue.
                            c1 = System.Drawing.Color.FromArgb(number, number, number);
                            imgTemp.SetPixel(w, h, c1);
                            h = h + 1;
                        }
                        while (h < hauteur);
                    }
                    w = w + 1;
                }
                while (w < largeur);
            }
            return imgTemp;
        }

        /// <summary>
        /// Returns the plane x = ind as a Bitmap profondeur wide and hauteur tall. Pixel (w, h) is
        /// voxel (ind, h, w), read at ind + largeur*(h + hauteur*w).
        /// </summary>
        unsafe public System.Drawing.Bitmap getImageX(int ind)
        {
            System.Drawing.Color c1;
            int w, h, number;

            imgTemp.Dispose();
            imgTemp = new System.Drawing.Bitmap(profondeur, hauteur);
            w = 0;
            if (w < profondeur)
            {
                do
                {
                    h = 0;
                    if (h < hauteur)
                    {
                        do
                        {
                            number = *(byte*)(((int)image + ind + (largeur * (h + (hauteur * w)))));
                            c1 = System.Drawing.Color.FromArgb(number, number, number);
                            imgTemp.SetPixel(w, h, c1);
                            h = h + 1;
                        }
                        while (h < hauteur);
                    }
                    w = w + 1;
                }
                while (w < profondeur);
            }

            return imgTemp;
        }

        /// <summary>
        /// Returns the plane y = ind as a Bitmap largeur wide and profondeur tall. Pixel (h, w) is
        /// voxel (h, ind, w), read at h + largeur*ind + largeur*hauteur*w.
        /// </summary>
        unsafe public System.Drawing.Bitmap getImageY(int ind)
        {
            System.Drawing.Color c1;
            int w, h, number, t;

            imgTemp.Dispose();
            imgTemp = new System.Drawing.Bitmap(largeur, profondeur);
            t = (largeur * ind);
            w = 0;
            if (w < profondeur)
            {
                do
                {
                    h = 0;
                    if (h < largeur)
                    {
                        do
                        {
                            number = *(byte*)(((int)image + h + t + (largeur * hauteur * w)));
                            c1 = System.Drawing.Color.FromArgb(number, number, number);
                            imgTemp.SetPixel(h, w, c1);
                            h = h + 1;
                        }
                        while (h < largeur);
                    }
                    w = w + 1;
                }
                while (w < profondeur);
            }
            return imgTemp;
        }


        /** Evenement : Ecouteur pour la recup d'un voxel
*  entrée :int x,int y, int z = coord point
*                
*/
        unsafe public byte getVoxelImage(int x, int y, int z)
        {
            // Linear index of (x, y, z): with largeur 10 and hauteur 20, voxel (3, 4, 2) is byte 3
            // + 10*(4 + 20*2) = 443. The index is used as is, so coordinates must lie inside the
            // volume.
            return *(byte*)(((int)image + x + (largeur * (y + (hauteur * z)))));
        }


        /** Evenement : Ecouteur pour la modification d'un voxel
*  entrée :int x,int y, int z = coord point
*                  
*/
        unsafe public void setVoxelImage(int x, int y, int z, byte value)
        {
            *(byte*)(((int)image + x + (largeur * (y + (hauteur * z))))) = value;
        }


        /** Evenement : Ecouteur pour l'activation du calcul des caracteristique d'Haralick
 *  entrée :byte* tampon = tampon recevant le motif
 *          int debutX, int debutY, int debutZ = coord de debut du motif
 *          int dimX, int dimY, int dimZ = dimension du tampon
 *          DIST => distance
 *          nbndg -> nombre de niveau de gris
 *  effet : construction de la matrice de cooccurrence et extraction de caracteristique .
 */
        unsafe public void CalculeFeatureHaralick(byte* tampon, int debutX, int debutY, int debutZ, int dimX, int dimY, int dimZ, int DIST, int nbndg)
        {


            int I , J , K ;
            // The window must fit in the volume: start plus size may equal the dimension but not
            // exceed it, so width 64 allows debutX 56 with dimX 8. Otherwise nothing happens, and
            // caracterisation keeps its previous values.
            if ((dimX + debutX < largeur + 1) && (dimY + debutY < hauteur + 1) && (dimZ + debutZ < profondeur + 1))
            {
                // The accumulator is replaced on each call by an empty one with nbndg gray levels;
                // the directional matrices below are added into it.
                if (this.HaralickFeaturesMatrix != null)
                {
                    Module1.supprimer(this.HaralickFeaturesMatrix, 1U);
                    this.HaralickFeaturesMatrix = null;
                }
                CCooccurrence *matrice;
                CCooccurrence *memoireMatrice = (CCooccurrence *)Module1.@new(104U);
                try
                {
                    matrice = memoireMatrice != null ? Module1.construire(memoireMatrice, nbndg) : null;
                }
                catch
                {
                    Module1.delete(memoireMatrice);
                    throw;
                }
                this.HaralickFeaturesMatrix = matrice;
                
                int k;
                k = debutX;
                if (k < (dimX + debutX))
                {
                    int dimPlan;
                    // Shifting the base by -debutX makes +k land on column k - debutX. tampon thus
                    // receives the window with x fastest, then y (step dimX), then z (step
                    // dimX*dimY), the same order as image. tampon must hold dimX*dimY*dimZ bytes.
                    byte* tampTemp1 = (byte*)((int)tampon - debutX);
                    do
                    {
                        int j;
                        j = debutY;
                        if (j < (dimY + debutY))
                        {
                            byte* tampTemp2 = (byte*)((int)tampTemp1 + k);

                            do
                            {
                                int i;
                                i = debutZ;
                                if (i < (dimZ + debutZ))
                                {
                                    // dimPlan is the stride between successive z layers inside
                                    // tampon.
                                    dimPlan = dimX * dimY;
                                    byte* tampTemp3 = tampTemp2;
                                    do
                                    {
                                        *(byte*)tampTemp3 = *(byte*)(((int)image + k + (largeur * (j + (hauteur * i)))));
                                        i = i + 1;
                                        tampTemp3 = (byte*)(dimPlan + (int)tampTemp3);
                                    }
                                    while (i < (dimZ + debutZ));
                                }
                                j = j + 1;
                                // Moving to the next y row of the window adds dimX to the column
                                // pointer.
                                tampTemp2 =(byte*) (dimX + (int)tampTemp2);
                            }
                            while (j < (dimY + debutY));
                        }
                        k = k + 1;
                    }
                    while (k < (dimX + debutX));
                }


                //***************************** matrice de cooccurrence directionnelle a 13 directions
                for (K = 0; K < 140; K=K+45)
                {
                    CCooccurrence* directionnelle;
                    CCooccurrence* memoireDirection = (CCooccurrence*)Module1.@new((uint)104);
				    try
				    {
                        directionnelle = memoireDirection != null ? Module1.construire(memoireDirection, tampon, dimX, dimY, dimZ, DIST, DIST, K, 0, nbndg) : null;
				    }
				    catch
				    {
					    Module1.delete(memoireDirection);
					    throw;
				    }
                    // Each temporary matrix is added into the accumulator and then destroyed, so
                    // only the accumulator survives the loop.
                    Module1.ajouter(this.HaralickFeaturesMatrix, directionnelle);
                    if (directionnelle != null)
                    {
                        Module1.detruire(directionnelle);
                        Module1.delete(directionnelle);
                    }
                    for (J = 100; J < 120; J=J+100)
                        {
                            CCooccurrence* inclinee;
                            CCooccurrence* memoireInclinee = (CCooccurrence*)Module1.@new((uint)104);
                            try
                            {
                                inclinee = memoireInclinee != null ? Module1.construire(memoireInclinee, tampon, dimX, dimY, dimZ, DIST, DIST, K, J, nbndg) : null;
                            }
                            catch
                            {
                                Module1.delete(memoireInclinee);
                                throw;
                            }
                            Module1.ajouter(this.HaralickFeaturesMatrix, inclinee);
                            if (inclinee != null)
                            {
                                Module1.detruire(inclinee);
                                Module1.delete(inclinee);
                            }
                        }
                }
                CCooccurrence* verticale;
                CCooccurrence* memoireVerticale = (CCooccurrence*)Module1.@new((uint)104);
		        try
		        {
                    verticale = memoireVerticale != null ? Module1.construire(memoireVerticale, tampon, dimX, dimY, dimZ, DIST, DIST, 0, 90, nbndg) : null;
		        }
		        catch
		        {
			        Module1.delete(memoireVerticale);
			        throw;
		        }
                Module1.ajouter(this.HaralickFeaturesMatrix, verticale);
                if (verticale != null)
                {
                    Module1.detruire(verticale);
                    Module1.delete(verticale);
                }
                for (I = 180; I < 360; I=I+45)
                {
                    CCooccurrence* opposee;
                    CCooccurrence* memoireOpposee = (CCooccurrence*)Module1.@new((uint)104);
                    try
                    {
                        opposee = memoireOpposee != null ? Module1.construire(memoireOpposee, tampon, dimX, dimY, dimZ, DIST, DIST, I, 120, nbndg) : null;
                    }
                    catch
                    {
                        Module1.delete(memoireOpposee);
                        throw;
                    }
                    Module1.ajouter(this.HaralickFeaturesMatrix, opposee);
                    if (opposee != null)
                    {
                        Module1.detruire(opposee);
                        Module1.delete(opposee);
                    }
                }
                // Averages the 13 added matrices, derives the features from the average and copies
                // them into caracterisation, in that order.
                Module1.moyenne(this.HaralickFeaturesMatrix, 13);
                Module1.calculerCaracteristiques(this.HaralickFeaturesMatrix);
                Module1.getCaracteristiques(this.HaralickFeaturesMatrix, this.caracterisation);
            }

     }

        unsafe public void CalculeFeatureHaralick(int debutX, int debutY, int debutZ, int dimX, int dimY, int dimZ, int DIST, int nbndg)
        {
            int II, JJ, KK;
            byte* tampon;
            // Same window rule and 13-direction scheme as the overload that takes a caller buffer.
            // This one also rebuilds caracterisation and allocates and frees its own window
            // buffer.
            if ((dimX + debutX < largeur +1) && (dimY + debutY < hauteur+ 1) && (dimZ + debutZ < profondeur + 1))
            {
                // caracterisation is released and recreated empty, so a pointer obtained earlier
                // through getCaracterisation no longer refers to the live vector.
                if (this.caracterisation != null)
                {
                    Module1.supprimer(this.caracterisation, 1U);
                    this.caracterisation = null;
                }
                Cvecto *vecteur;
                Cvecto *memoireVecteur = (Cvecto *)Module1.@new(92U);
                try
                {
                    vecteur = memoireVecteur != null ? Module1.construire(memoireVecteur) : null;
                }
                catch
                {
                    Module1.delete(memoireVecteur);
                    throw;
                }
                this.caracterisation = vecteur;
                if (this.HaralickFeaturesMatrix != null)
                {
                    Module1.supprimer(this.HaralickFeaturesMatrix, 1U);
                    this.HaralickFeaturesMatrix = null;
                }
                CCooccurrence *matrice;
                CCooccurrence *memoireMatrice = (CCooccurrence *)Module1.@new(104U);
                try
                {
                    matrice = memoireMatrice != null ? Module1.construire(memoireMatrice, nbndg) : null;
                }
                catch
                {
                    Module1.delete(memoireMatrice);
                    throw;
                }
                
                this.HaralickFeaturesMatrix = matrice;
                uint dimPlan = (uint)(dimX * dimY);
                // Allocates dimPlan*dimZ*4 bytes (an 8x8x8 window gives 2048) and fills
                // dimX*dimY*dimZ of them with the window, in the same x-fastest order as the other
                // overload.
                tampon =(byte*)Module1.malloc(dimPlan * (uint)dimZ << 2);
                
                int k;
                k = debutX;
                if (k < (dimX + debutX))
                {
                    byte* tampTemp1 = (byte*)((int)tampon - debutX);
                    do
                    {
                        int j;
                        j = debutY;
                        if (j < (dimY + debutY))
                        {
                            byte* tampTemp2 = (byte*)((int)tampTemp1 + k);

                            do
                            {
                                int i;
                                i = debutZ;
                                if (i < (dimZ + debutZ))
                                {
                                    byte* tampTemp3 = tampTemp2;
                                    do
                                    {
                                        *(byte*)tampTemp3 = *(byte*)(((int)image + k + (largeur * (j + (hauteur * i)))));
                                        i = i + 1;
                                        tampTemp3 = (byte*)(((int)dimPlan + (int)tampTemp3));
                                    }
                                    while (i < (dimZ + debutZ));
                                }
                                j = j + 1;
                                tampTemp2 =(byte*) (dimX + (int)tampTemp2);
                            }
                            while (j < (dimY + debutY));
                        }
                        k = k + 1;
                    }
                    while (k < (dimX + debutX));
                }
                for (KK = 0; KK < 140; KK=KK+45)
                {
                    CCooccurrence *directionnelle;
                    CCooccurrence *memoireDirection = (CCooccurrence *)Module1.@new(104U);
                    try
                    {
                        directionnelle = memoireDirection != null ? Module1.construire(memoireDirection, tampon, dimX, dimY, dimZ, DIST, DIST, KK, 0, nbndg) : null;
                    }
                    catch
                    {
                        Module1.delete(memoireDirection);
                        throw;
                    }
                    Module1.ajouter(this.HaralickFeaturesMatrix, directionnelle);
                    if (directionnelle != null)
                    {
                        Module1.detruire(directionnelle);
                        Module1.delete(directionnelle);
                    }
                    for (JJ = 100; JJ < 120; JJ=JJ+100)
                        {
                            CCooccurrence *inclinee;
                            CCooccurrence *memoireInclinee = (CCooccurrence *)Module1.@new(104U);
                            try
                            {
                                inclinee = memoireInclinee != null ? Module1.construire(memoireInclinee, tampon, dimX, dimY, dimZ, DIST, DIST, KK, JJ, nbndg) : null;
                            }
                            catch
                            {
                                Module1.delete(memoireInclinee);
                                throw;
                            }
                            Module1.ajouter(this.HaralickFeaturesMatrix, inclinee);
                            if (inclinee != null)
                            {
                                Module1.detruire(inclinee);
                                Module1.delete(inclinee);
                            }
                        }
                }
                CCooccurrence *verticale;
                CCooccurrence *memoireVerticale = (CCooccurrence *)Module1.@new(104U);
                try
                {
                    verticale = memoireVerticale != null ? Module1.construire(memoireVerticale, tampon, dimX, dimY, dimZ, DIST, DIST, 0, 90, nbndg) : null;
                }
                catch
                {
                    Module1.delete(memoireVerticale);
                    throw;
                }
                Module1.ajouter(this.HaralickFeaturesMatrix, verticale);
                if (verticale != null)
                {
                    Module1.detruire(verticale);
                    Module1.delete(verticale);
                }
                for (II = 180; II < 360; II=II+45)
                {
                    CCooccurrence *opposee;
                    CCooccurrence *memoireOpposee = (CCooccurrence *)Module1.@new(104U);
                    try
                    {
                        opposee = memoireOpposee != null ? Module1.construire(memoireOpposee, tampon, dimX, dimY, dimZ, DIST, DIST, II, 120, nbndg) : null;
                    }
                    catch
                    {
                        Module1.delete(memoireOpposee);
                        throw;
                    }
                    Module1.ajouter(this.HaralickFeaturesMatrix, opposee);
                    if (opposee != null)
                    {
                        Module1.detruire(opposee);
                        Module1.delete(opposee);
                    }
                }
                Module1.moyenne(this.HaralickFeaturesMatrix, 13);
                Module1.calculerCaracteristiques(this.HaralickFeaturesMatrix);
                Module1.getCaracteristiques(this.HaralickFeaturesMatrix, this.caracterisation);
                // The window buffer is freed only after the features have been copied out of the
                // accumulator.
                Module1.free(tampon);
            }
        }


        /// <summary>
        /// Reuses the matrix that allocationMethodeTexture built over the whole image with its
        /// window size and distance, so that method (with haralick true) must run first. reset
        /// clears the counts and remplir refills them for the window starting at (debutX, debutY,
        /// debutZ); the features then go to caracterisation.
        /// </summary>
        unsafe public void CalculeFeatureHaralick2(int debutX, int debutY, int debutZ)
        {
            Module1.reset(this.HaralickFeaturesMatrix);
            Module1.remplir(this.HaralickFeaturesMatrix, debutX, debutY, debutZ);
            Module1.calculerCaracteristiques(this.HaralickFeaturesMatrix);
            Module1.getCaracteristiques(this.HaralickFeaturesMatrix, this.caracterisation);
        }


        /** Evenement : Ecouteur pour l'activation du calcul des caracteristique d'energie
 *  entrée :int x,int y, int z = coord point du motif m
 *          int vois = dimension du tampon
 *          tab -> tableau
 *                  
 */

        unsafe public float CalculeEnergieNorm1(int debutX, int debutY, int debutZ, byte* tab, int vois, int larg, int haut)
        {
            int i, j, k;
            // The window is the cube of side vois starting at the given corner; its end limits are
            // held as floats.
            float energie = 0, prof = 0, larg2 = 0, haut2 = 0;

            larg2 = debutX + vois;
            haut2 = debutY + vois;
            prof = debutZ + vois;

            int larghaut;

            j = debutX;

            if (j < larg2)
            {

                do
                {
                    // j walks x and i walks y; k below only counts the slices still to add.
                    i = debutY;

                    if (i < haut2)
                    {
                        do
                        {
                            if (debutZ < prof)
                            {
                                larghaut = larg * haut;
                                // Start of column (j, i) in slice debutZ of a buffer larg wide and
                                // haut tall. Each step of larghaut moves one slice deeper.
                                byte* tablTemp = (byte*)(((debutZ * haut + i) * larg + j + (int)tab));


                                for (k = (int)(prof - debutZ); k > 0; k--)
                                {
                                    // Adds the byte values themselves, not their squares.
                                    energie = *(byte*)tablTemp + energie;
                                    tablTemp =(byte*) (larghaut + (int)tablTemp);
                                }
                            }
                            i = i + 1;
                        }
                        while (i < haut2);
                    }
                    j = j + 1;
                }
                while (j < larg2);
            }
            // Divides by vois^3, so the result is the mean value of the cube: a 2x2x2 cube of 10s
            // sums to 80 and returns 10.
            return (energie / (vois * vois * vois));
        }

        /** Evenement : Conversion d'un tableau de float en tableau d'octets
*  entrée :float *img -> tableau a convertir
*           int largeur, int hauteur, int profondeur -> dimension du tableau
*/

        unsafe public byte* GetApproximation1(float* img, int largeur, int hauteur, int profondeur)
        {
            int i;
            byte* tabTemp;

            // The parameters shadow the fields of the same names, so the size comes from the
            // arguments: 4 x 4 x 2 gives 32 elements.
            uint dimTotal = (uint)(largeur * hauteur * profondeur);
            tabTemp = (byte*)Module1.malloc(dimTotal);

            i = 0;
            // Each float is truncated through uint and then byte, which keeps the low 8 bits:
            // 300.7 becomes 300 and then 44. The caller owns the returned buffer.
            if (i < dimTotal)
            {
                do
                {
                    *(sbyte*)(((int)tabTemp + i)) = (sbyte)((int)((byte)(uint)*(float*)(((int)img + i * 4))));
                    i = i + 1;
                }
                while (i < dimTotal);
            }
            return tabTemp;
        }

        unsafe public int allocationMethodeTexture(int largeur1, int hauteur1, int profondeur1, bool haralick, bool cc, bool CCMulti, bool brose, bool dwt, int dimHara, int dimCC, int dimRose, int dimWav, int dist, int nbndg, string typeWavelet, int nbdecomposition)
        {
            // nb counts the per-voxel features of the Haralick (7), component (4) and rose (3)
            // blocks and is the value returned. The wavelet count enters only the per-voxel vector
            // size below.
            int nb = 0;
            int k;
            nb = 0;
            if (haralick)
            {
                nb = 7;
                if (this.HaralickFeaturesMatrix != null)
                {
                    // The previous accumulator is released and replaced by a sliding-window matrix
                    // over the whole image: window dimHara on each axis, volume size from the
                    // fields, distance dist and nbndg levels. CalculeFeatureHaralick2 later moves
                    // this window.
                    Module1.supprimer(this.HaralickFeaturesMatrix, 1U);
                }
                CCooccurrence *matrice;
                CCooccurrence *memoireMatrice = (CCooccurrence *)Module1.@new(104U);
                try
                {
                    matrice = memoireMatrice != null ? Module1.construire(memoireMatrice, this.image, dimHara, dimHara, dimHara, largeur, hauteur, profondeur, dist, 0, 0, nbndg) : null;
                }
                catch
                {
                    Module1.delete(memoireMatrice);
                    throw;
                }
                this.HaralickFeaturesMatrix = matrice;
            }
            // Single threshold: labels the binary volume imageNiBlack, so a binarisation has to
            // run first. It then sets the dimCC window that CalculeFeatureCC2 moves.
            if (cc && !CCMulti)
            {
                nb = nb + 4;
                if (this.compCC != null)
                {
                    Module1.supprimer(this.compCC, 1U);
                }
                ComposanteConnexe *composante;
                ComposanteConnexe *memoireComposante = (ComposanteConnexe *)Module1.@new(80U);
                try
                {
                    composante = memoireComposante != null ? Module1.construire(memoireComposante, this.imageNiBlack, largeur, hauteur, profondeur) : null;
                }
                catch
                {
                    Module1.delete(memoireComposante);
                    throw;
                }
                this.compCC = composante;
                // Labelling comes before setFenetre, so the window applies to an already labelled
                // volume.
                Module1.etiqueter(this.compCC, 0);
                Module1.setFenetre(this.compCC, dimCC, dimCC, dimCC);
            }
            else if (cc && CCMulti)
            {
                nb = nb + 4;
                // Multi threshold: uses the current nbResolutionCC as the number of thresholds, so
                // it must hold a positive value first. Each prepared component gets the same
                // window.
                this.PreparationMultiCC(this.nbResolutionCC);

                k = 0;
                if (k < this.nbResolutionCC)
                {
                    do
                    {
                        Module1.setFenetre((ComposanteConnexe*)*(int*)(((int)this.compCCMulti + k * 4)), dimCC, dimCC, dimCC);
                        k++;
                    }
                    while (k < this.nbResolutionCC);
                }
            }
            if (brose)
            {
                nb = nb + 3;
                int* ancienneRose = this.rose;
                if (ancienneRose != null)
                {
                    Module1.free(ancienneRose);
                }
                // 259200 bytes hold the 180 x 360 int rose, which initRose zeroes just after.
                this.rose = (int*)Module1.malloc(259200U);

                initRose();
                FftwComplex* ancienSpatial = this.spatial;
                if (ancienSpatial != null)
                {
                    Module1.fftw_free(ancienSpatial);
                }
                // Each FFT buffer holds dimRose^3 complex values of 16 bytes (two doubles):
                // dimRose 16 gives 4096 values and 65536 bytes, and tempModule 4096 doubles, 32768
                // bytes.
                uint dimMotif = (uint)(dimRose * dimRose * dimRose);
                uint tailleComplexe = dimMotif * (uint)16;
                this.spatial = (FftwComplex*)Module1.fftw_malloc(tailleComplexe);
                FftwComplex* ancienneFrequence = this.frequency;
                if (ancienneFrequence != null)
                {
                    Module1.fftw_free(ancienneFrequence);
                }
                this.frequency = (FftwComplex*)Module1.fftw_malloc(tailleComplexe);
                double* ancienModule = this.tempModule;
                if (ancienModule != null)
                {
                    Module1.free(ancienModule);
                }
                this.tempModule = (double*)Module1.malloc(dimMotif << 3);
                int* ancienTabdir = this.tabdir;
                if (ancienTabdir != null)
                {
                    Module1.free(ancienTabdir);
                }
                // 52 bytes hold 13 ints, one per direction.
                this.tabdir =(int*) Module1.malloc((uint)52);

            }
            int taille = 0;
            if (dwt)
            {
                this.waveletDecomposition(typeWavelet, nbdecomposition);
                Module1.setFenetre(this.wavelet, dimWav, dimWav, dimWav);
                // The wavelet block adds seven values per decomposition level plus one: 2 levels
                // give 15 slots.
                taille =(int)(nbdecomposition * 7) + 1;
            }
            // Allocates a vector of (nb + taille) floats for each voxel of the largeur1 x hauteur1
            // x profondeur1 grid. Haralick, components, rose and two wavelet levels give 14 + 15 =
            // 29 floats (116 bytes), while the method returns 14. A 128^3 grid makes 2,097,152
            // separate allocations.
            if ((nb + taille) > 0)
            {
                k = 0;
                int dimTotal;
                dimTotal = largeur1 * hauteur1 * profondeur1;
                if (k < dimTotal)
                {
                    uint tailleCarac = (uint)((nb + taille) * 4);
                    do
                    {

                        *(int*)(((int)this.caracvHara + k * 4)) = (int)Module1.malloc(tailleCarac);
                        k++;
                    }
                    while (k < dimTotal);
                }
            }
            return nb;
        }

        /** Evenement : allocation des parametre de texture en mode adjacent
 *  entrée :int largeur1, int hauteur1, int profondeur1 -> dimension
 *   cc, CCMulti, brose, dwt -> methodes a preparer
 *  effet : allocation des structures
 *          pour l'analyse de texture
 */

        unsafe public int allocationMethodeTextureAdj(int largeur1, int hauteur1, int profondeur1, bool contraste, bool cc, bool CCMulti, bool brose, bool dwt, int dimContraste, int dimCC, int dimRose, int dimWav, string typeWavelet, int nbdecomposition)
        {

            // Works like allocationMethodeTexture without the Haralick block. Components count 4
            // and the rose 3, and the wavelet block adds nbdecomposition slots instead of seven
            // per level plus one.
            int nb = 0;
            int k;
                int val;

                if (cc && !CCMulti)
                {
                    // nb is assigned rather than incremented here, since nothing is counted before
                    // this block.
                    nb = 4;
                    if (this.compCC != null)
                    {
                        Module1.supprimer(this.compCC, 1U);
                    }
                    ComposanteConnexe *composante;
                    ComposanteConnexe *memoireComposante = (ComposanteConnexe *)Module1.@new(80U);
                    try
                    {
                        composante = memoireComposante != null ? Module1.construire(memoireComposante, this.imageNiBlack, largeur, hauteur, profondeur) : null;
                    }
                    catch
                    {
                        Module1.delete(memoireComposante);
                        throw;
                    }
                    this.compCC = composante;
                    Module1.etiqueter(this.compCC, 0);
                    Module1.setFenetre(this.compCC, dimCC, dimCC, dimCC);
                }
                else if (cc && CCMulti)
                {
                    nb = 4;
                    this.PreparationMultiCC(this.nbResolutionCC);

                    k = 0;
                    if (k < this.nbResolutionCC)
                    {
                        do
                        {
                            Module1.setFenetre((ComposanteConnexe*)*(int*)(((int)this.compCCMulti + (k * 4))),dimCC, dimCC, dimCC);
                            k = k + 1;
                        }
                        while (k < this.nbResolutionCC);
                    }
                }
                if (brose)
                {
                    nb = nb + 3;
                    int *ancienneRose = this.rose;
                    if (ancienneRose != null)
                    {
                        Module1.free(ancienneRose);
                    }
                    this.rose = (int *)Module1.malloc(259200U);
                    
                    
                    initRose();
                    FftwComplex *ancienSpatial = this.spatial;
                    if (ancienSpatial != null)
                    {
                        Module1.fftw_free(ancienSpatial);
                    }
                    uint dimMotif = (uint)(dimRose * dimRose * dimRose);
                    uint tailleComplexe = dimMotif * (uint)16;
                    this.spatial = (FftwComplex *)Module1.fftw_malloc(tailleComplexe);
                    FftwComplex *ancienneFrequence = this.frequency;
                    if (ancienneFrequence != null)
                    {
                        Module1.fftw_free(ancienneFrequence);
                    }
                    this.frequency = (FftwComplex *)Module1.fftw_malloc(tailleComplexe);
                    double *ancienModule = this.tempModule;
                    if (ancienModule != null)
                    {
                        Module1.free(ancienModule);
                    }
                    this.tempModule = (double *)Module1.malloc(dimMotif << 3);
                    int *ancienTabdir = this.tabdir;
                    if (ancienTabdir != null)
                    {
                        Module1.free(ancienTabdir);
                    }
                    this.tabdir = (int *)Module1.malloc(52U);
                }
                int taille = 0;
                if (dwt)
                {
                    this.waveletDecomposition(typeWavelet, nbdecomposition);
                    Module1.setFenetre(this.wavelet, dimWav, dimWav, dimWav);
                    // Only nbdecomposition slots are added here: 2 levels with components and rose
                    // give 4 + 3 + 2 = 9 floats (36 bytes) per voxel, while the method returns 7.
                    taille = nbdecomposition;
                }
                if ((nb + taille) > 0)
                {
                    k = 0;
                    val = (largeur1 * hauteur1) * profondeur1;
                    if (k < val)
                    {
                        uint tailleCarac = (uint)((nb + taille) * 4);
                        do
                        {
                            *(int*)(((int)this.caracvHara + k * 4)) = (int)Module1.malloc(tailleCarac);
                            k = k + 1;
                        }
                        while (k < val);
                    }
                }
            return nb;
        }

        /** Evenement : Calcul du spectre 3D (module et phase) de l'image par FFT
         *  sortie : Remplissage de imageFFT et imagePhase
         */

        unsafe public void FastFourierTransform()
        {
            // Computes the 3D DFT of image and stores its magnitude in imageFFT and its phase in
            // imagePhase. Both are rescaled to 0..255 and shifted so the zero frequency sits at
            // the volume center.
            int l = largeur, h = hauteur, p = profondeur;
            double maxModule, maxPhase, minPhase, module, phase, re, im, dist, seuil, valModule, valPhase;
            int i, j, z, tt, gg, zz, indice, total;
            byte* image1 = image;
            // minPhase starts at 1E38 so the first phase replaces it; the two maxima start at 0.
            maxModule = 0; maxPhase = 0; minPhase = 1E38;

            /* on calcul le spectre en 3 dimensions */
            uint taille = (uint)l * (uint)h * (uint)p;
            
            // Temporary doubles for the shifted magnitude and phase, 8 bytes per voxel, freed at
            // the end. imageFFT and imagePhase replace the buffers left by a previous call.
            double* tabModule = (double*)Module1.malloc(taille * 8U);
            double* tabPhase = (double*)Module1.malloc(taille * 8U);
            /* les volumes d'un spectre précédent sont rendus */
            Module1.free(this.imageFFT);
            Module1.free(this.imagePhase);
            this.imageFFT = (byte *)Module1.malloc(taille);
            this.imagePhase = (byte *)Module1.malloc(taille);
            uint tailleComplexe = taille * 16U;
            FftwComplex* entree = (FftwComplex*)Module1.fftw_malloc(tailleComplexe);
            FftwComplex* sortie = (FftwComplex*)Module1.fftw_malloc(tailleComplexe);
            total = (int)taille;
            // The real part is the voxel byte and the imaginary part 0. entree is filled before
            // planning, which FFTW_ESTIMATE leaves untouched; a measuring planner flag would
            // overwrite the arrays during planning.
            for (i = 0; i < total; i++)
            {
                *(double*)((int)entree + i * 16) = *(byte*)((int)image1 + i);
                *(double*)((int)entree + i * 16 + 8) = 0;
            }
            // FFTW's forward transform is unnormalised; the later division by maxModule makes that
            // scale irrelevant.
            fftw_plan_s* plan = Module1.fftw_plan_dft_3d(l, h, p, entree, sortie, Module1.FFTW_FORWARD, Module1.FFTW_ESTIMATE);
            Module1.fftw_execute(plan);
            // Cut-off radius 0.3*l, squared to compare with squared distances: l 100 gives 30 and
            // seuil 900. Only voxels farther than that from the center feed maxModule and
            // maxPhase, which keeps the large values near zero frequency from setting the scale.
            float frequence = (float)(l * 0.3);
            seuil = (double)frequence * frequence;
            for (j = 0; j < l; j++)
            {
                for (i = 0; i < h; i++)
                {
                    for (z = 0; z < p; z++)
                    {
                        // Swaps the two halves on each axis: with largeur 8, j 0 goes to 4, j 3 to
                        // 7, j 4 to 0 and j 7 to 3, so the zero frequency lands at index 4.
                        if (j < largeur / 2)
                        {
                            tt = largeur / 2 + j;
                        }
                        else
                        {
                            tt = j - largeur / 2;
                        }

                        if (i < hauteur / 2)
                        {
                            gg = hauteur / 2 + i;
                        }
                        else
                        {
                            gg = i - hauteur / 2;
                        }

                        if (z < profondeur / 2)
                        {
                            zz = profondeur / 2 + z;
                        }
                        else
                        {
                            zz = z - profondeur / 2;
                        }

                        // Reads the transform output at the unshifted position j + l*i + l*h*z and
                        // writes to the shifted position (zz*h + gg)*l + tt.
                        FftwComplex* cellule = (FftwComplex*)((int)sortie + (j + l * i + l * h * z) * 16);
                        re = *(double*)cellule;
                        im = *(double*)((int)cellule + 8);
                        module = System.Math.Sqrt(im * im + re * re);

                        indice = ((zz * h + gg) * l + tt) * 8;
                        *(double*)(indice + (int)tabModule) = module;

                        //  Densité Spectrale De Puissance sur les 3 axes orthonormés
                        dist = (tt - largeur / 2) * (tt - largeur / 2) + (gg - hauteur / 2) * (gg - hauteur / 2) + (zz - profondeur / 2) * (zz - profondeur / 2);

                        // Acos of re / module returns an angle in [0, pi], so it does not tell
                        // positive from negative imaginary parts.
                        phase = System.Math.Acos(re / module);
                        *(double*)(indice + (int)tabPhase) = phase;

                        if (module > maxModule && dist > seuil)
                        {
                            maxModule = module;
                        }
                        if (phase > maxPhase && dist > seuil)
                        {
                            maxPhase = phase;
                        }
                        // minPhase is taken over every voxel, with no distance condition.
                        if (phase < minPhase)
                        {
                            minPhase = phase;
                        }
                    }
                }
            }
            for (i = 0; i < total; i++)
            {
                // Magnitudes above maxModule, typically near the center, give more than 255 and
                // are clamped: a module twice maxModule becomes 510 and then 255.
                valModule = *(double*)((int)tabModule + i * 8) / maxModule * 255;
                valPhase = (*(double*)((int)tabPhase + i * 8) - minPhase) / (maxPhase - minPhase) * 255;
                if (valModule > 255)
                {
                    valModule = 255;
                }
                else if (valModule < 0)
                {
                    valModule = 0;
                }
                if (valPhase > 255)
                {
                    valPhase = 255;
                }
                else if (valPhase < 0)
                {
                    valPhase = 0;
                }
                *(byte*)((int)imageFFT + i) = (byte)valModule;
                *(byte*)((int)imagePhase + i) = (byte)valPhase;
            }
            Module1.fftw_destroy_plan(plan);
            Module1.fftw_free(entree);
            Module1.fftw_free(sortie);
            Module1.free(tabModule);
            Module1.free(tabPhase);
        }

        /** Evenement : Autocorrelation d'un motif de l'image .
*  entrée :byte* imgtmp, -> tableau recevant le resultat
           int debutX, int debutY, int debutZ -> coordonnée du début du motif
           int dimLarg, int dimHaut, int dimProf -> dimension du motif
*           
*/
        unsafe public void Autocorrelation2(byte* imgtmp, int debutX, int debutY, int debutZ, int dimLarg, int dimHaut, int dimProf)
        {
            // Autocorrelation of one window through the instance buffers spatial, frequency and
            // tempModule, which the rose branch of allocationMethodeTexture sized to dimRose^3.
            // The window volume dimLarg*dimHaut*dimProf must fit in them, and the result goes to
            // imgtmp as bytes 0..255.
            int i, j, k, n, indice;
            int larghaut = hauteur * largeur;
            int dimPlan = dimLarg * dimHaut;
            int dimTotal = dimPlan * dimProf;
            double amplification = 1;
            double max = 0, min = 1E38, tempValue, val, pow, dist, seuil;

            fftw_plan_s *planAvant;
            fftw_plan_s *planArriere;

            n = 0;
            // The copy order makes z the fastest index in spatial, with n = ((i - debutX)*dimHaut
            // + (j - debutY))*dimProf + (k - debutZ). This matches FFTW's row-major rule that the
            // last dimension passed, dimProf, varies fastest.
            for (i = debutX; i < debutX + dimLarg; i++)
            {
                for (j = debutY; j < debutY + dimHaut; j++)
                {
                    for (k = debutZ; k < debutZ + dimProf; k++)
                    {
                        *(double*)((int)spatial + n * 16) = *(byte*)((int)image + largeur * j + larghaut * k + i);
                        *(double*)((int)spatial + n * 16 + 8) = 0;
                        n = n + 1;
                    }
                }
            }
            planAvant = Module1.fftw_plan_dft_3d(dimLarg, dimHaut, dimProf, this.spatial, this.frequency, Module1.FFTW_FORWARD, Module1.FFTW_ESTIMATE);
            Module1.fftw_execute(planAvant);
            //ensuite on met frequency au carré
            float frequence = (float)(dimLarg * 0.01);
            // The squared magnitude is the power spectrum, whose inverse transform is the
            // autocorrelation. The sign flips multiply it by a checkerboard: with dimProf 4 the
            // sign is back to +1 after four flips, and the extra flip after the k loop starts row
            // j = 1 at -1. For even dimensions this gives (-1)^(i+j+k), which moves the zero-lag
            // peak to the window center.
            for (i = 0; i < dimLarg; i++)
            {
                for (j = 0; j < dimHaut; j++)
                {
                    for (k = 0; k < dimProf; k++)
                    {
                        indice = i + dimLarg * j + dimPlan * k;
                        val = *(double*)((int)frequency + indice * 16);
                        pow = *(double*)((int)frequency + indice * 16 + 8);
                        *(double*)((int)tempModule + indice * 8) = (pow * pow + val * val) * amplification;
                        amplification = -amplification;
                    }
                    amplification = -amplification;
                }
                amplification = -amplification;
            }
            // The plan is destroyed before the same buffers are reused; the buffers belong to the
            // instance and stay allocated.
            Module1.fftw_destroy_plan(planAvant);
            // Spectrum values pass through float, so they keep only single precision on the way
            // back.
            for (i = 0; i < dimTotal; i++)
            {
                *(double*)((int)spatial + i * 16) = (float)*(double*)((int)tempModule + i * 8);
                *(double*)((int)spatial + i * 16 + 8) = 0;
            }
            planArriere = Module1.fftw_plan_dft_3d(dimLarg, dimHaut, dimProf, this.spatial, this.frequency, Module1.FFTW_BACKWARD, Module1.FFTW_ESTIMATE);
            Module1.fftw_execute(planArriere);
            for (i = 0; i < dimLarg; i++)
            {
                for (j = 0; j < dimHaut; j++)
                {
                    for (k = 0; k < dimProf; k++)
                    {
                        indice = i + dimLarg * j + dimPlan * k;
                        val = *(double*)((int)frequency + indice * 16);
                        pow = *(double*)((int)frequency + indice * 16 + 8);
                        *(double*)((int)tempModule + indice * 8) = System.Math.Sqrt(pow * pow + val * val);
                    }
                }
            }
            // Threshold radius 0.01*dimLarg, squared: dimLarg 64 gives 0.64 and seuil about 0.41.
            // Since dist is a whole number, only the center voxel (dist 0) is left out of min and
            // max. The loops start at 1, so index 0 on each axis is never considered either.
            seuil = (double)frequence * frequence;
            for (i = 1; i < dimLarg; i++)
            {
                for (j = 1; j < dimHaut; j++)
                {
                    for (k = 1; k < dimProf; k++)
                    {
                        dist = (k - dimProf / 2) * (k - dimProf / 2) + (j - dimHaut / 2) * (j - dimHaut / 2) + (i - dimLarg / 2) * (i - dimLarg / 2);
                        tempValue = *(double*)((int)tempModule + (i + dimLarg * j + dimPlan * k) * 8);
                        if (tempValue > max && dist > seuil)
                        {
                            max = tempValue;
                        }
                        if (tempValue < min && dist > seuil)
                        {
                            min = tempValue;
                        }
                    }
                }
            }
            // Linear rescale to 0..255 with clamping: min 2, max 12 and value 7 give 127.5 and
            // byte 127. A center value above max clamps to 255.
            for (i = 0; i < dimTotal; i++)
            {
                pow = (*(double*)((int)tempModule + i * 8) - min) / (max - min) * 255;
                if (pow > 255)
                {
                    pow = 255;
                }
                else if (pow < 0)
                {
                    pow = 0;
                }
                *(byte*)((int)imgtmp + i) = (byte)pow;
            }
            Module1.fftw_destroy_plan(planArriere);
        }


        /** Evenement : Autocorrelation de l'image complete.
* sortie : Remplissage de imageAutocorrelation
*/
        unsafe public void Autocorrelation()
        {
            // Same computation as Autocorrelation2 over the whole image, with its own temporary
            // FFT buffers freed at the end; the result goes to imageAutocorrelation.
            int i, j, k, indice, dimLarg, dimHaut, dimProf, dimPlan, dimTotal;
            double amplification = 1;
            double max = 0, min = 1E38, tempValue, val, pow, dist, seuil;
            double* tabModule;
            FftwComplex* spatialConv;
            FftwComplex* out1;
            fftw_plan_s* planAvant;
            fftw_plan_s* planArriere;

            dimLarg = largeur;
            dimHaut = hauteur;
            dimProf = profondeur;
            // Allocated only while still null, so it keeps the size of its first allocation.
            if (imageAutocorrelation == null)
            {
                imageAutocorrelation = (byte*)Module1.malloc((uint)(dimProf * dimHaut * dimLarg));
            }
            dimPlan = dimLarg * dimHaut;
            dimTotal = dimPlan * dimProf;
            tabModule = (double*)Module1.malloc((uint)dimTotal << 3);
            spatialConv = (FftwComplex*)Module1.fftw_malloc((uint)dimTotal * 16U);
            out1 = (FftwComplex*)Module1.fftw_malloc((uint)dimTotal * 16U);
            // Here the copy is linear, so x is the fastest index in spatialConv.
            for (i = 0; i < dimTotal; i++)
            {
                *(double*)((int)spatialConv + i * 16) = *(byte*)((int)image + i);
                *(double*)((int)spatialConv + i * 16 + 8) = 0;
            }
            planAvant = Module1.fftw_plan_dft_3d(dimLarg, dimHaut, dimProf, spatialConv, out1, Module1.FFTW_FORWARD, Module1.FFTW_ESTIMATE);
            Module1.fftw_execute(planAvant);
            //ensuite on met frequency au carré
            float frequence = (float)(dimLarg * 0.01);
            // Power spectrum times the checkerboard sign, as in Autocorrelation2.
            for (i = 0; i < dimLarg; i++)
            {
                for (j = 0; j < dimHaut; j++)
                {
                    for (k = 0; k < dimProf; k++)
                    {
                        indice = i + dimLarg * j + dimPlan * k;
                        val = *(double*)((int)out1 + indice * 16);
                        pow = *(double*)((int)out1 + indice * 16 + 8);
                        *(double*)((int)tabModule + indice * 8) = (pow * pow + val * val) * amplification;
                        amplification = -amplification;
                    }
                    amplification = -amplification;
                }
                amplification = -amplification;
            }
            Module1.fftw_destroy_plan(planAvant);
            for (i = 0; i < dimTotal; i++)
            {
                *(double*)((int)spatialConv + i * 16) = (float)*(double*)((int)tabModule + i * 8);
                *(double*)((int)spatialConv + i * 16 + 8) = 0;
            }
            planArriere = Module1.fftw_plan_dft_3d(dimLarg, dimHaut, dimProf, spatialConv, out1, Module1.FFTW_BACKWARD, Module1.FFTW_ESTIMATE);
            Module1.fftw_execute(planArriere);
            for (i = 0; i < dimLarg; i++)
            {
                for (j = 0; j < dimHaut; j++)
                {
                    for (k = 0; k < dimProf; k++)
                    {
                        indice = i + dimLarg * j + dimPlan * k;
                        val = *(double*)((int)out1 + indice * 16);
                        pow = *(double*)((int)out1 + indice * 16 + 8);
                        *(double*)((int)tabModule + indice * 8) = System.Math.Sqrt(pow * pow + val * val);
                    }
                }
            }
            // Same center exclusion as Autocorrelation2: dimLarg 64 gives seuil about 0.41.
            seuil = (double)frequence * frequence;
            for (i = 1; i < dimLarg; i++)
            {
                for (j = 1; j < dimHaut; j++)
                {
                    for (k = 1; k < dimProf; k++)
                    {
                        dist = (k - dimProf / 2) * (k - dimProf / 2) + (j - dimHaut / 2) * (j - dimHaut / 2) + (i - dimLarg / 2) * (i - dimLarg / 2);
                        tempValue = *(double*)((int)tabModule + (i + dimLarg * j + dimPlan * k) * 8);
                        if (tempValue > max && dist > seuil)
                        {
                            max = tempValue;
                        }
                        if (tempValue < min && dist > seuil)
                        {
                            min = tempValue;
                        }
                    }
                }
            }
            for (i = 0; i < dimTotal; i++)
            {
                pow = (*(double*)((int)tabModule + i * 8) - min) / (max - min) * 255;
                if (pow > 255)
                {
                    pow = 255;
                }
                else if (pow < 0)
                {
                    pow = 0;
                }
                *(byte*)((int)imageAutocorrelation + i) = (byte)pow;
            }
            Module1.fftw_destroy_plan(planArriere);
            Module1.fftw_free(spatialConv);
            Module1.fftw_free(out1);
            Module1.free(tabModule);
        }


        /** Evenement : Autocorrelation du motif designe du tableau.
* entrée :byte* imgtmp, -> pointeur sur le tableau a traiter (extraction d'un motif)
               int dimLarg, -> -> dimension du motif
               int dimHaut, int dimProf) -> dimension du motif 
*           
*/
        unsafe public void Autocorrelation(byte* imgtmp, int dimLarg, int dimHaut, int dimProf)
        {
            // A null imgtmp selects the whole image, so image itself is replaced by its
            // autocorrelation. Otherwise imgtmp holds dimLarg*dimHaut*dimProf bytes and is both
            // input and output.
            if (imgtmp == null)
            {
                imgtmp = image;
                dimLarg = largeur;
                dimHaut = hauteur;
                dimProf = profondeur;
            }
            int i, j, k, indice, dimPlan, dimTotal;
            double amplification = 1;
            double max = 0, min = 1E38, tempValue, val, pow, dist, seuil;
            double* tabModule;
            FftwComplex* spatialConv;
            FftwComplex* out1;
            fftw_plan_s* planAvant;
            fftw_plan_s* planArriere;

            dimPlan = dimLarg * dimHaut;
            dimTotal = dimPlan * dimProf;
            // Temporary FFT buffers are sized for this call and freed at the end, so any window
            // size is accepted.
            tabModule = (double*)Module1.malloc((uint)dimTotal << 3);
            spatialConv = (FftwComplex*)Module1.fftw_malloc((uint)dimTotal * 16U);
            out1 = (FftwComplex*)Module1.fftw_malloc((uint)dimTotal * 16U);
            for (i = 0; i < dimTotal; i++)
            {
                *(double*)((int)spatialConv + i * 16) = *(byte*)((int)imgtmp + i);
                *(double*)((int)spatialConv + i * 16 + 8) = 0;
            }
            planAvant = Module1.fftw_plan_dft_3d(dimLarg, dimHaut, dimProf, spatialConv, out1, Module1.FFTW_FORWARD, Module1.FFTW_ESTIMATE);
            Module1.fftw_execute(planAvant);
            //ensuite on met frequency au carré
            float frequence = (float)(dimLarg * 0.01);
            for (i = 0; i < dimLarg; i++)
            {
                for (j = 0; j < dimHaut; j++)
                {
                    for (k = 0; k < dimProf; k++)
                    {
                        indice = i + dimLarg * j + dimPlan * k;
                        val = *(double*)((int)out1 + indice * 16);
                        pow = *(double*)((int)out1 + indice * 16 + 8);
                        *(double*)((int)tabModule + indice * 8) = (pow * pow + val * val) * amplification;
                        amplification = -amplification;
                    }
                    amplification = -amplification;
                }
                amplification = -amplification;
            }
            Module1.fftw_destroy_plan(planAvant);
            for (i = 0; i < dimTotal; i++)
            {
                *(double*)((int)spatialConv + i * 16) = (float)*(double*)((int)tabModule + i * 8);
                *(double*)((int)spatialConv + i * 16 + 8) = 0;
            }
            planArriere = Module1.fftw_plan_dft_3d(dimLarg, dimHaut, dimProf, spatialConv, out1, Module1.FFTW_BACKWARD, Module1.FFTW_ESTIMATE);
            Module1.fftw_execute(planArriere);
            for (i = 0; i < dimLarg; i++)
            {
                for (j = 0; j < dimHaut; j++)
                {
                    for (k = 0; k < dimProf; k++)
                    {
                        indice = i + dimLarg * j + dimPlan * k;
                        val = *(double*)((int)out1 + indice * 16);
                        pow = *(double*)((int)out1 + indice * 16 + 8);
                        *(double*)((int)tabModule + indice * 8) = System.Math.Sqrt(pow * pow + val * val);
                    }
                }
            }
            seuil = (double)frequence * frequence;
            for (i = 1; i < dimLarg; i++)
            {
                for (j = 1; j < dimHaut; j++)
                {
                    for (k = 1; k < dimProf; k++)
                    {
                        dist = (k - dimProf / 2) * (k - dimProf / 2) + (j - dimHaut / 2) * (j - dimHaut / 2) + (i - dimLarg / 2) * (i - dimLarg / 2);
                        tempValue = *(double*)((int)tabModule + (i + dimLarg * j + dimPlan * k) * 8);
                        if (tempValue > max && dist > seuil)
                        {
                            max = tempValue;
                        }
                        if (tempValue < min && dist > seuil)
                        {
                            min = tempValue;
                        }
                    }
                }
            }
            // Writes back into the input buffer, overwriting the data just transformed.
            for (i = 0; i < dimTotal; i++)
            {
				pow = (*(double*)((int)tabModule + i * 8) - min) / (max - min) * 255;
				if (pow > 255)
				{
					pow = 255;
				}
				else if (pow < 0)
				{
					pow = 0;
				}
				*(byte*)((int)imgtmp + i) = (byte)pow;
            }
            Module1.fftw_destroy_plan(planArriere);
            Module1.fftw_free(spatialConv);
            Module1.fftw_free(out1);
            Module1.free(tabModule);

        }

        /** Evenement : Creation d'une Rose des directions d'un motif designé
*  entrée :byte* imgtmp -> pointeur sur le tableau à traiter (extraction d'un motif)
           int dimLarg,
           int dimHaut, int dimProf) -> dimension du motif
           int pas -> pas angulaire
*           
*/
        unsafe public void ComputeRose2(byte* imgtmp, int dimLarg, int dimHaut, int dimProf, int pas)
        {
            // Fills the rose from a window already in imgtmp, sampling every pas degrees on both
            // angles and every second radius, then calls CalculeCaracRose. Entries between the
            // sampled angles keep their earlier values, so the rose needs zeroing through initRose
            // when the step changes.
            int l, minDim, theta, gamma, pos, posTheta;
            float angleTheta, cosTheta, sinTheta, sinGamma, cosGamma;
            double angleGamma;
            int centre;

            /* Calcul de la dimension minimale */
            if (dimLarg < dimHaut) minDim = dimLarg; else minDim = dimHaut;
            if (minDim >= dimProf) minDim = dimProf;
            /* rayon l < minDim : dim / 2 +- l reste dans [0, dim - 1], dim pair ou impair */
            minDim = (minDim + 1) / 2;
            // centre skips the innermost tenth of the radius: dimensions 64, 64, 40 give minDim 20
            // and centre 2, and samples l = 2, 4, ... 18.
            centre = minDim / 10;

            theta = 0;
            posTheta = 0;
            do
            {
                gamma = 0;
                pos = posTheta;
                // pos is the byte offset theta*1440 + gamma*4, and the entry is reset before its
                // ray sum.
                do
                {
                    *(int*)((int)rose + pos) = 0;
                    l = centre;
                    if (l < minDim)
                    {
                        // Degrees are converted to radians. theta tilts the ray toward z (through
                        // sin theta) and gamma turns it in the x-y plane.
                        angleTheta = (float)(theta * 3.141590118408203 / 180.0);
                        cosTheta = (float)System.Math.Cos(angleTheta);
                        sinTheta = Module1.sin(angleTheta);
                        angleGamma = (float)(gamma * 6.283180236816406 / 360.0);
                        sinGamma = (float)System.Math.Sin(angleGamma);
                        cosGamma = (float)System.Math.Cos(angleGamma);
                        // Sample point of radius l: x = l cos(theta) cos(gamma) + dimLarg/2, y = l
                        // cos(theta) sin(gamma) + dimHaut/2 and z = l sin(theta) + dimProf/2. Each
                        // is truncated to int and read at x + dimLarg*(y + dimHaut*z).
                        do
                        {
                            *(int*)((int)rose + pos) = *(int*)((int)rose + pos)
                                + *(byte*)((int)imgtmp + (int)((double)l * cosTheta * cosGamma + dimLarg / 2)
                                + ((int)((double)l * cosTheta * sinGamma + dimHaut / 2) + (int)((double)l * sinTheta + dimProf / 2) * dimHaut) * dimLarg);
                            l = l + 2;
                        }
                        while (l < minDim);
                    }
                    gamma = gamma + pas;
                    pos = pos + pas * 4;
                }
                while (gamma < 360);
                theta = theta + pas;
                // posTheta advances pas rows of 1440 bytes, and the loop stops once it reaches
                // 259200, that is after row 179.
                posTheta = posTheta + pas * 1440;
            }
            while (posTheta < 259200);
            this.CalculeCaracRose();
        }



        /// <summary>
        /// Full-resolution rose: for each theta 0..179 and gamma 0..359 degrees, sums the window
        /// along the ray from centre to minDim - 1 in steps of 1. It then rescales all 64800 sums
        /// to 0..255. A null imgtmp selects the whole image.
        /// </summary>
        unsafe public void ComputeRose(byte* imgtmp, int dimLarg, int dimHaut, int dimProf)
        {
            int rr, maxi = 0, minT = int.MaxValue, theta, gamma, i, j;
            int l, minDim, p, pos;
            float angleTheta, cosTheta, cosTheta2, sinTheta, angleGamma, sinGamma, cosGamma;
            int centre;
            if (imgtmp == null)
            {
                imgtmp = image;
                dimLarg = largeur;
                dimHaut = hauteur;
                dimProf = profondeur;
            }
            /* Calcul de la dimension minimale */
            if (dimLarg < dimHaut) minDim = dimLarg; else minDim = dimHaut;
            if (minDim >= dimProf) minDim = dimProf;
            /* rayon l < minDim : dim / 2 +- l reste dans [0, dim - 1], dim pair ou impair */
            minDim = (minDim + 1) / 2;
            centre = minDim / 10;

            /* la rose et les directions d'un appel précédent sont rendues */
            Module1.free(rose);
            // rose and direction are released and reallocated on every call; direction gets its 13
            // default pairs from initDirection.
            rose = (int *)Module1.malloc(259200U);
            Module1.free(direction);
            direction = (Val2 *)Module1.malloc(104U);
            initDirection();
            theta = 0;
            pos = 0;
            do
            {
                gamma = 0;
                do
                {
                    *(int*)((int)rose + pos) = 0;
                    l = centre;
                    if (l < minDim)
                    {
                        angleTheta = (float)(theta * 3.141590118408203 / 180.0);
                        cosTheta = (float)System.Math.Cos(angleTheta);
                        cosTheta2 = Module1.cos(angleTheta);
                        angleGamma = (float)(gamma * 6.283180236816406 / 360.0);
                        sinGamma = Module1.sin(angleGamma);
                        sinTheta = Module1.sin(angleTheta);
                        cosGamma = (float)System.Math.Cos(angleGamma);
                        do
                        {
                            *(int*)((int)rose + pos) = *(int*)((int)rose + pos)
                                + *(byte*)((int)imgtmp + (int)((double)l * cosTheta * cosGamma + dimLarg / 2)
                                + ((int)((double)l * cosTheta2 * sinGamma + dimHaut / 2) + (int)((double)sinTheta * l + dimProf / 2) * dimHaut) * dimLarg);
                            l = l + 1;
                        }
                        while (l < minDim);
                    }
                    /* recherche du minimum et du maximum */
                    rr = *(int*)((int)rose + pos);
                    // minT and maxi track the extremes over all 64800 entries for the
                    // normalisation below.
                    if (minT > rr)
                    {
                        minT = rr;
                    }

                    if (maxi < rr)
                    {
                        maxi = rr;
                    }
                    gamma = gamma + 1;
                    pos = pos + 4;
                }
                while (gamma < 360);
                theta = theta + 1;
            }
            while (pos < 259200);
            /* normalisation */
            j = 0;
            do
            {
                // Walks the table one row of 360 ints at a time until the byte offset reaches
                // 259200.
                p = j;
                i = 360;
                do
                {
                    // A flat rose, where all sums are equal, becomes all 1. Otherwise the value is
                    // (v - min)*255/(max - min) in integers: min 100, max 600 and v 350 give 127.
                    if (maxi == minT)
                    {
                        *(int*)((int)rose + p) = 1;
                    }
                    else
                    {
                        *(int*)((int)rose + p) = (*(int*)((int)rose + p) - minT) * 255 / (maxi - minT);
                    }
                    p = p + 4;
                    i = i - 1;
                }
                while (i > 0);
                j = p;
            }
            while (p < 259200);
        }


        /** Evenement : Calcule les valeurs indexées des 13 directions de la rose
 *  sortie : Remplissage de indColor (normalisé entre 0 et 255)
 */
        unsafe public void CalculeIndColor()
        {
            int l;
            // Reads rose as filled by ComputeRose or ComputeRose2, so one of them must have run;
            // indColor is replaced on each call.
            if (this.indColor != null)
            {
                Module1.free(this.indColor);
            }
            // The 13 SumAngle calls below use the same (theta, gamma) pairs, in the same order, as
            // initDirection.
            this.indColor =(int*) Module1.malloc(52U);
            *(int*)this.indColor = this.SumAngle(0, 0);
            *(int*)((int)this.indColor + 4) = this.SumAngle(45, 0);
            *(int*)((int)this.indColor + 8) = this.SumAngle(90, 0);
            *(int*)((int)this.indColor + 12) = this.SumAngle(135, 0);
            *(int*)((int)this.indColor + 16) = this.SumAngle(0, 45);
            *(int*)((int)this.indColor + 20) = this.SumAngle(45, 45);
            *(int*)((int)this.indColor + 24) = this.SumAngle(90, 45);
            *(int*)((int)this.indColor + 28) = this.SumAngle(135, 45);
            *(int*)((int)this.indColor + 32) = this.SumAngle(180, 45);
            *(int*)((int)this.indColor + 36) = this.SumAngle(225, 45);
            *(int*)((int)this.indColor + 40) = this.SumAngle(270, 45);
            *(int*)((int)this.indColor + 44) = this.SumAngle(315, 45);
            *(int*)((int)this.indColor + 48) = this.SumAngle(0, 90);
            
            // maxVal1 collects the largest of the 13 sums and maxVal2 the smallest.
            int val, maxVal1, maxVal2;
            maxVal1 = 0;
            maxVal2 = int.MaxValue;
            int* intTemp= this.indColor;
            uint reste = 13;


            do
            {
                val = *intTemp;
                if (maxVal1 < val)
                {
                    maxVal1 = val;
                }
                if (maxVal2 > val)
                {
                    maxVal2 = val;
                }
                intTemp = (int*)(((int)intTemp + 4));
                reste = reste - 1;
            }
            while (reste > 0);
            // Scales by the largest sum so the strongest direction gets 255: sums 400, 800 and
            // 1600 give 63, 127 and 255. If every sum is 0, the values stay 0.
            if (maxVal1 != 0)
            {
                l = 0;
                do
                {
                    *(int*)(((int)this.indColor + l)) = *(int*)((int)this.indColor + l) * 255 / maxVal1;
                    l = l + 4;
                }
                while (l < 52);
            }
        }

        /** Evenement : Somme des angles pour une valeur d'une rose
 *  entrée :int theta, int gamma -> valeur des angles
 *  retour : la somme des angles
 *           
 */
        unsafe public int SumAngle(int theta, int gamma)
        {
            // Adds the 45 x 45 block of rose centered on row gamma and column theta: rows
            // gamma-22..gamma+22 (1440 bytes each) and columns theta-22..theta+22 (4 bytes each).
            // So the theta argument addresses the 360-wide axis and gamma the 180-row axis.
            int dimSum, tempSum = 0, i, posG, taille, posT, posH;
            int numTheta = 4 * (theta - 22), numGamma = (gamma - 22), compG;
            int *roseTemp = rose;
            uint compteur;

            posG = numGamma;
            posT = posG * 1440;
            compteur = 45;
            do
            {

                dimSum = posT;
                // A negative row wraps by adding the whole table, 259200 bytes, so row -22 becomes
                // row 158.
                if (posG < 0)
                {
                    dimSum = posT + 259200;
                }

                // taille follows the column number so the wrap test below knows when the column is
                // negative.
                taille = theta - 22;
                i = numTheta;
                compG = 45;
                do
                {

                    posH = i;
                    // A negative column wraps within its row by adding 360 columns (1440 bytes),
                    // so column -22 becomes 338. There is no upper wrap; the calls in
                    // CalculeIndColor reach column 337 and row 112 at most.
                    if (taille < 0)
                    {
                        posH = i + 1440;
                    }

                    tempSum = *(int *)(((int)roseTemp + posH + dimSum)) + tempSum;
                    i = i + 4;
                    taille = taille + 1;
                    compG = compG - 1;
                }
                while (compG > 0);

                posT = posT + 1440;
                posG = posG + 1;
                compteur = compteur - 1;
            }
            while (compteur > 0);
            return tempSum;
        }

        /** Evenement : Runner pour la rose des directions de l'image
*  entrée : void
* effet : calcul la rose des directions 
*/
        unsafe public void runRose()
        {
            // Replaces image with its own autocorrelation, then builds the rose and the 13
            // direction scores from it. imageOriginal is unchanged, so CopierImageCourante(0)
            // restores the volume.
            this.Autocorrelation(image, largeur, hauteur, profondeur);
            this.ComputeRose(image, largeur, hauteur, profondeur);
            this.CalculeIndColor();
        }

        unsafe public void runRose2(int debutX, int debutY, int debutZ, int dimX, int dimY, int dimZ)
        {

            // Bounds are strict here: start plus size must stay below each dimension, so width 64
            // allows debutX 55 with dimX 8 but not 56.
            if (((dimX + debutX) < largeur) && ((dimY + debutY) < hauteur) && ((dimZ + debutZ) < profondeur))
            {
                int i, j, k;
                byte* imgtmp;
                int q, taille, tailleTemp;
                uint dimTemp = (uint)(dimX * dimY);
                // Window buffer of dimX*dimY*dimZ*4 bytes; the copy fills the first dimX*dimY*dimZ
                // of them in x-fastest order.
                imgtmp = (byte*)Module1.malloc(dimTemp * (uint)dimZ << 2);

                i = debutX;
                tailleTemp = dimX + debutX;
                if (debutX < (dimX + debutX))
                {
                    taille = dimY + debutY;
                    byte* t1 = (byte*)((int)imgtmp - debutX);
                    do
                    {
                        j = debutY;
                        if (debutY < taille)
                        {
                            q = dimZ + debutZ;
                            byte* t2 = (byte*)((int)t1 + i);
                            do
                            {
                                k = debutZ;
                                if (debutZ < q)
                                {
                                    byte* t3 = t2;
                                    do
                                    {
                                        *t3 = *(byte*)(((int)image + i + (largeur * (j + (hauteur * k)))));
                                        k = k + 1;
                                        t3 = (byte*)((int)dimTemp + (int)t3);
                                    }
                                    while (k < q);
                                }
                                j = j + 1;
                                t2 =(byte*) (dimX + (int)t2);
                            }
                            while (j < taille);
                        }
                        i = i + 1;
                    }
                    while (i < tailleTemp);
                }
                // The window is autocorrelated in place. The rose, the direction scores and
                // CalculeCaracRose then work on the result before the buffer is freed.
                this.Autocorrelation(imgtmp, dimX, dimY, dimZ);

                this.ComputeRose(imgtmp, dimX, dimY, dimZ);

                this.CalculeIndColor();
                this.CalculeCaracRose();
                Module1.free(imgtmp);
            }
        }

        unsafe public void runRose3(byte* imgtmp, int debutX, int debutY, int debutZ, int dimX, int dimY, int dimZ, int pas)
        {

            // Same strict bounds as runRose2. It uses Autocorrelation2 and ComputeRose2, so the
            // rose and FFT buffers from allocationMethodeTexture must exist and dimX*dimY*dimZ
            // must not exceed dimRose^3. imgtmp receives the result, and indColor is not updated.
            if (((debutX + dimX) < largeur) && ((debutY + dimY) < hauteur) && ((debutZ + dimZ) < profondeur))
            {

                this.Autocorrelation2(imgtmp, debutX, debutY, debutZ, dimX, dimY, dimZ);
                this.ComputeRose2(imgtmp, dimX, dimY, dimZ, pas);

            }
        }

        /** Evenement : Init à 0 des valeurs des rose des directions
 *  entrée :int *rose -> rose des directions
 *           
 */
        unsafe public void initRose()
        {
            // Zeroes all 64800 ints of rose, which must already be allocated with 259200 bytes.
            int k;
            k = 0;
            do
            {
                *(int*)(((int)rose + k)) = 0;
                k = k + 4;
            }
            while (k < 259200);
        }

        /** Evenement : Init des valeurs du vecteur -> direction
 *  entrée :Val2 *
 *           
 */

        unsafe public void initDirection()
        {
            *(int*)((int)this.direction) = 0;
            *(int*)((int)this.direction + 4) = 0;
            *(int*)((int)this.direction + 8) = 45;
            *(int*)((int)this.direction + 12) = 0;
            *(int*)((int)this.direction + 16) = 90;
            *(int*)((int)this.direction + 20) = 0;
            *(int*)((int)this.direction + 24) = 135;
            *(int*)((int)this.direction + 28) = 0;
            *(int*)((int)this.direction + 32) = 0;
            *(int*)((int)this.direction + 36) = 45;
            *(int*)((int)this.direction + 40) = 45;
            *(int*)((int)this.direction + 44) = 45;
            *(int*)((int)this.direction + 48) = 90;
            *(int*)((int)this.direction + 52) = 45;
            *(int*)((int)this.direction + 56) = 135;
            *(int*)((int)this.direction + 60) = 45;
            *(int*)((int)this.direction + 64) = 180;
            *(int*)((int)this.direction + 68) = 45;
            *(int*)((int)this.direction + 72) = 225;
            *(int*)((int)this.direction + 76) = 45;
            *(int*)((int)this.direction + 80) = 270;
            *(int*)((int)this.direction + 84) = 45;
            *(int*)((int)this.direction + 88) = 315;
            *(int*)((int)this.direction + 92) = 45;
            *(int*)((int)this.direction + 96) = 0;
            *(int*)((int)this.direction + 100) = 90;

        }



        /** Evenement : Augmente les niveau de gris
 *  entrée : float mult -> intensite
 *           
 */
        unsafe public void MoveIntensity(float mult)
        {
            // Multiplies each voxel by mult, truncates toward zero and caps at 254: 200 with mult
            // 1.5 gives 300 and then 254, and 100 with mult 0.5 gives 50.
            int k;
            k = 0;
            if (k < (int)(((profondeur * hauteur) * largeur)))
            {
                do
                {
                    int file;
                    byte* imaTemp = (byte*)(((int)image + k));
                    file =(int) ((double)((uint)(*imaTemp)) * (double)mult);
                    if (file > 254)
                    {
                        file = 254;
                    }
                    *(sbyte*)imaTemp =(sbyte) (file);
                    k = k + 1;
                }
                while (k < (int)((this.profondeur * this.hauteur) * this.largeur));
            }
        }

        /** Evenement : Conversion d'un volume couleur (RGB entrelacé) en niveaux de gris
 *  entrée : byte* picture -> volume couleur
 *  sortie : Remplissage de image et imageOriginal
 */
        unsafe public void CalculNdgVol(byte* picture)
        {
            // picture holds three bytes per voxel in R, G, B order, 3*profondeur*hauteur*largeur
            // bytes in all. Each triple becomes R*0.299 + G*0.587 + B*0.114, truncated: (100, 200,
            // 50) gives 29.9 + 117.4 + 5.7 = 153.
            int i, j;
            int k = 0;
            i = 0;
            if (i < profondeur * hauteur * largeur * 3)
            {
                do
                {
                    *(byte*)((int)image + k) = (byte)(uint)(*(byte*)((int)picture + i + 1) * 0.587 + *(byte*)((int)picture + i) * 0.299 + *(byte*)((int)picture + i + 2) * 0.114);
                    k = k + 1;
                    i = i + 3;
                }
                while (i < profondeur * hauteur * largeur * 3);
            }
            // imageOriginal receives the same values, so CopierImageCourante(0) restores this
            // conversion.
            j = 0;
            if (j < profondeur * hauteur * largeur)
            {
                do
                {
                    *(byte*)((int)imageOriginal + j) = *(byte*)((int)image + j);
                    j = j + 1;
                }
                while (j < profondeur * hauteur * largeur);
            }
        }

        /** Evenement : Decomposition en ondelettes de l'image
 *  entrée : string typewavelet -> type d'ondelette
 *           int profondeurDecomposition -> nombre de niveaux
 */
        unsafe public void waveletDecomposition(string typewavelet, int profondeurDecomposition)
        {
            // Any previous wavelet is torn down and freed before the new one is built over image.
            Wavelet* ancienneOndelette = this.wavelet;
            if (ancienneOndelette != null)
            {
                Module1.detruire(ancienneOndelette);
                Module1.delete(ancienneOndelette);
            }
            Wavelet* ondelette;
            Wavelet* memoireOndelette = (Wavelet*)Module1.@new(96U);
            try
            {
                ondelette = memoireOndelette != null ? Module1.construire(memoireOndelette, image, largeur, hauteur, profondeur, typewavelet) : null;
            }
            catch
            {
                Module1.delete(memoireOndelette);
                throw;
            }
            // lireFiltre reads through chemin, and its result is stored at byte offset 44 of the
            // wavelet object. bancDeFiltres then runs on the object holding that value, and
            // decomposer runs last with profondeurDecomposition levels.
            this.wavelet = ondelette;
            *(int*)((int)ondelette + 44) = (int)Module1.lireFiltre(ondelette, chemin);
            Module1.bancDeFiltres(ondelette);
            Module1.decomposer(this.wavelet, profondeurDecomposition);
        }

        /** Evenement : Decomposition complete en ondelettes de l'image
 *  entrée : string typewavelet -> type d'ondelette
 *           int profondeurDecomposition -> nombre de niveaux
 */
        unsafe public void waveletDecompositionComplete(string typewavelet, int profondeurDecomposition)
        {
            // Same construction as waveletDecomposition; only the final call differs,
            // decomposerComplet instead of decomposer.
            Wavelet* ancienneOndelette = this.wavelet;
            if (ancienneOndelette != null)
            {
                Module1.detruire(ancienneOndelette);
                Module1.delete(ancienneOndelette);
            }
            Wavelet* ondelette;
            Wavelet* memoireOndelette = (Wavelet*)Module1.@new(96U);
            try
            {
                ondelette = memoireOndelette != null ? Module1.construire(memoireOndelette, image, largeur, hauteur, profondeur, typewavelet) : null;
            }
            catch
            {
                Module1.delete(memoireOndelette);
                throw;
            }
            this.wavelet = ondelette;
            *(int*)((int)ondelette + 44) = (int)Module1.lireFiltre(ondelette, chemin);
            Module1.bancDeFiltres(ondelette);
            Module1.decomposerComplet(this.wavelet, profondeurDecomposition);
        }

        /** Evenement : Binarisation locale de Niblack
 *  entrée : int tailleBoiteBinarisation -> dimension du voisinage
 *           float paramK -> coefficient de l'ecart
 *  sortie : Remplissage de imageNiBlack
 */
        unsafe public void BinarisationNiblack(int tailleBoiteBinarisation, float paramK)
        {
            int x, y, z, vx, vy, vz, demi, nb, somme, ecart, seuil, pos, valeur, diff;
            // The global mean decides voxels that land exactly on their local threshold.
            byte moyenne = CalculIntensiteMoy();
            if (imageNiBlack != null)
            {
                Module1.free(imageNiBlack);
            }
            imageNiBlack = (byte*)Module1.malloc((uint)(profondeur * hauteur * largeur));
            // The neighbourhood has side 2*demi+1: box sizes 5 and 4 both give demi 2 and a 5-wide
            // cube. Each voxel visits that cube twice, so the cost grows with the cube's volume.
            demi = tailleBoiteBinarisation / 2;
            for (x = 0; x < largeur; x++)
            {
                for (y = 0; y < hauteur; y++)
                {
                    for (z = 0; z < profondeur; z++)
                    {
                        /* moyenne du voisinage */
                        nb = 0;
                        somme = 0;
                        for (vx = x - demi; vx <= x + demi; vx++)
                        {
                            for (vy = y - demi; vy <= y + demi; vy++)
                            {
                                for (vz = z - demi; vz <= z + demi; vz++)
                                {
                                    // Neighbours outside the volume and the voxel itself are
                                    // skipped: an interior voxel with demi 1 has 26 neighbours, a
                                    // corner voxel 7.
                                    if (vx >= 0 && vy >= 0 && vz >= 0 && vx < largeur && vy < hauteur && vz < profondeur && (vx != x || vy != y || vz != z))
                                    {
                                        somme = *(byte*)((int)image + (hauteur * vz + vy) * largeur + vx) + somme;
                                        nb = nb + 1;
                                    }
                                }
                            }
                        }
                        if (nb != 0)
                        {
                            // Integer mean of the neighbours; with nb 0 (demi 0), somme stays 0.
                            somme = somme / nb;
                        }
                        /* ecart du voisinage */
                        ecart = 0;
                        for (vx = x - demi; vx <= x + demi; vx++)
                        {
                            for (vy = y - demi; vy <= y + demi; vy++)
                            {
                                for (vz = z - demi; vz <= z + demi; vz++)
                                {
                                    if (vx >= 0 && vy >= 0 && vz >= 0 && vx < largeur && vy < hauteur && vz < profondeur && (vx != x || vy != y || vz != z))
                                    {
                                        diff = *(byte*)((int)image + (hauteur * vz + vy) * largeur + vx) - somme;
                                        ecart = diff * diff + ecart;
                                    }
                                }
                            }
                        }
                        if (nb != 0)
                        {
                            // Sum of squared deviations divided by nb*255, with no square root: 26
                            // neighbours each 10 away give 2600 / 6630 = 0 in integer division.
                            ecart = ecart / (nb * 255);
                        }
                        // The threshold is the mean minus ecart*paramK: mean 120, ecart 4 and k
                        // 0.5 give 118. A voxel of 117 becomes 0, 119 becomes 255, and exactly 118
                        // is compared with the global mean.
                        seuil = (int)((float)somme - (double)(float)ecart * (double)paramK);
                        pos = (hauteur * z + y) * largeur + x;
                        valeur = *(byte*)((int)image + pos);
                        if (valeur == seuil)
                        {
                            if (valeur < moyenne)
                            {
                                *(byte*)((int)imageNiBlack + pos) = 0;
                            }
                            else
                            {
                                *(byte*)((int)imageNiBlack + pos) = 255;
                            }
                        }
                        else if (valeur < seuil)
                        {
                            *(byte*)((int)imageNiBlack + pos) = 0;
                        }
                        else
                        {
                            *(byte*)((int)imageNiBlack + pos) = 255;
                        }
                    }
                }
            }
        }

        /** Evenement : Binarisation globale par seuil
 *  entrée : byte seuil
 *  sortie : Remplissage de imageNiBlack
 */
        unsafe public void Binarisation(byte seuil)
        {
            int k;
            // Values strictly above seuil become 255 and the rest 0; imageNiBlack is freed and
            // reallocated on each call.
            if (imageNiBlack != null)
            {
                Module1.free(imageNiBlack);
            }
            imageNiBlack = (byte*)Module1.malloc((uint)(profondeur * hauteur * largeur));
            k = 0;
            if (k < profondeur * hauteur * largeur)
            {
                do
                {
                    if (*(byte*)((int)image + k) > seuil)
                    {
                        *(byte*)((int)imageNiBlack + k) = 255;
                    }
                    else
                    {
                        *(byte*)((int)imageNiBlack + k) = 0;
                    }
                    k = k + 1;
                }
                while (k < profondeur * hauteur * largeur);
            }
        }

        /** Evenement : Binarisation globale par l'intensite moyenne
 *  sortie : Remplissage de imageNiBlack
 */
        unsafe public void Binarisation()
        {
            int k;
            // Same rule with the mean intensity as threshold: mean 100 sends 101 to 255 and 100 to
            // 0.
            byte seuil = CalculIntensiteMoy();
            if (imageNiBlack != null)
            {
                Module1.free(imageNiBlack);
            }
            imageNiBlack = (byte*)Module1.malloc((uint)(profondeur * hauteur * largeur));
            k = 0;
            if (k < profondeur * hauteur * largeur)
            {
                do
                {
                    if (*(byte*)((int)image + k) > seuil)
                    {
                        *(byte*)((int)imageNiBlack + k) = 255;
                    }
                    else
                    {
                        *(byte*)((int)imageNiBlack + k) = 0;
                    }
                    k = k + 1;
                }
                while (k < profondeur * hauteur * largeur);
            }
        }

        /** Evenement : Binarisation d'une coupe en profondeur
 *  entrée : int value -> seuil
 *           int indz -> indice de la coupe
 */
        unsafe public System.Drawing.Bitmap Binarisation2D(int value, int indz)
        {
            System.Drawing.Color c1;
            int w, h, number, t;

            // Only draws a preview of slice indz: values up to value become black and higher ones
            // white, and imageNiBlack is not touched.
            imgTemp.Dispose();
            imgTemp = new System.Drawing.Bitmap(largeur, hauteur);
            t = hauteur * largeur * indz;
            w = 0;
            if (w < largeur)
            {
                do
                {
                    h = 0;
                    if (h < hauteur)
                    {
                        do
                        {
                            if (*(byte*)((int)image + largeur * h + w + t) <= value)
                            {
                                number = 0;
                            }
                            else
                            {
                                number = 255;
                            }
                            c1 = System.Drawing.Color.FromArgb(number, number, number);
                            imgTemp.SetPixel(w, h, c1);
                            h = h + 1;
                        }
                        while (h < hauteur);
                    }
                    w = w + 1;
                }
                while (w < largeur);
            }
            return imgTemp;
        }

        /** Evenement : Calcul de l'intensite moyenne de l'image
 *  retour : niveau de gris moyen
 */
        unsafe public byte CalculIntensiteMoy()
        {
            int x, y, z;
            // The sum is kept in a long so large volumes do not overflow int: 512^3 voxels of 255
            // sum to about 3.4e10. The division truncates the mean, and an empty volume makes the
            // divisor 0, which throws DivideByZeroException.
            long somme = 0;
            for (x = 0; x < largeur; x++)
            {
                for (y = 0; y < hauteur; y++)
                {
                    for (z = 0; z < profondeur; z++)
                    {
                        somme = *(byte*)((int)image + x + largeur * (y + hauteur * z)) + somme;
                    }
                }
            }
            return (byte)(somme / (profondeur * hauteur * largeur));
        }

        /** Evenement : Calcul des caracteristiques des composantes connexes d'un motif
 *  entrée : int debutX, int debutY, int debutZ -> coordonnées du début
 *           int dimX, int dimY, int dimZ -> dimension du motif
 */
        unsafe public void CalculeFeatureCC(int debutX, int debutY, int debutZ, int dimX, int dimY, int dimZ)
        {
            // Needs a binary volume in imageNiBlack and a window that fits, where start plus size
            // may equal the dimension. Otherwise compCC and caracterisation keep their previous
            // state.
            if ((dimX + debutX < largeur + 1) && (dimY + debutY < hauteur + 1) && (dimZ + debutZ < profondeur + 1) && (imageNiBlack != null))
            {
                int x, y, z;
                byte* tampon;
                byte* colonne;
                byte* cellule;
                uint dimPlan;
                // The previous component object is torn down before a new one is built on the
                // window.
                ComposanteConnexe* ancienneComposante = compCC;
                if (ancienneComposante != null)
                {
                    Module1.detruire(ancienneComposante);
                    Module1.delete(ancienneComposante);
                }
                dimPlan = (uint)(dimX * dimY);
                // Window buffer of dimPlan*dimZ*4 bytes, filled in x-fastest order from
                // imageNiBlack: voxel (x, y, z) goes to (x - debutX) + dimX*(y - debutY) +
                // dimPlan*(z - debutZ).
                tampon = (byte*)Module1.malloc(dimPlan * (uint)dimZ << 2);
                for (x = debutX; x < dimX + debutX; x++)
                {
                    colonne = (byte*)((int)tampon - debutX + x);
                    for (y = debutY; y < dimY + debutY; y++)
                    {
                        cellule = colonne;
                        for (z = debutZ; z < dimZ + debutZ; z++)
                        {
                            *cellule = *(byte*)((int)imageNiBlack + (hauteur * z + y) * largeur + x);
                            cellule = (byte*)((int)dimPlan + (int)cellule);
                        }
                        colonne = (byte*)(dimX + (int)colonne);
                    }
                }
                ComposanteConnexe* composante;
                ComposanteConnexe* memoireComposante = (ComposanteConnexe*)Module1.@new(80U);
                try
                {
                    composante = memoireComposante != null ? Module1.construire(memoireComposante, tampon, dimX, dimY, dimZ) : null;
                }
                catch
                {
                    Module1.delete(memoireComposante);
                    throw;
                }
                compCC = composante;
                // Labels the components, computes their measures and copies them into
                // caracterisation, in that order.
                Module1.etiqueter(compCC, 0);
                Module1.calculer(compCC);
                Module1.getCaracteristiques(compCC, caracterisation);
            }
        }

        /** Evenement : Calcul des caracteristiques des composantes connexes d'un motif dans un tampon
 *  entrée : byte* tampon -> tampon recevant le motif
 *           int debutX, int debutY, int debutZ -> coordonnées du début
 *           int dimX, int dimY, int dimZ -> dimension du motif
 */
        unsafe public void CalculeFeatureCC(byte* tampon, int debutX, int debutY, int debutZ, int dimX, int dimY, int dimZ)
        {
            // Same as the overload above, but the window goes into the caller's tampon, which must
            // hold dimX*dimY*dimZ bytes.
            if ((dimX + debutX < largeur + 1) && (dimY + debutY < hauteur + 1) && (dimZ + debutZ < profondeur + 1) && (imageNiBlack != null))
            {
                int x, y, z;
                byte* colonne;
                byte* cellule;
                int dimPlan = dimX * dimY;
                ComposanteConnexe* ancienneComposante = compCC;
                if (ancienneComposante != null)
                {
                    Module1.detruire(ancienneComposante);
                    Module1.delete(ancienneComposante);
                }
                for (x = debutX; x < dimX + debutX; x++)
                {
                    colonne = (byte*)((int)tampon - debutX + x);
                    for (y = debutY; y < dimY + debutY; y++)
                    {
                        cellule = colonne;
                        for (z = debutZ; z < dimZ + debutZ; z++)
                        {
                            *cellule = *(byte*)((int)imageNiBlack + (hauteur * z + y) * largeur + x);
                            cellule = (byte*)(dimPlan + (int)cellule);
                        }
                        colonne = (byte*)(dimX + (int)colonne);
                    }
                }
                ComposanteConnexe* composante;
                ComposanteConnexe* memoireComposante = (ComposanteConnexe*)Module1.@new(80U);
                try
                {
                    composante = memoireComposante != null ? Module1.construire(memoireComposante, tampon, dimX, dimY, dimZ) : null;
                }
                catch
                {
                    Module1.delete(memoireComposante);
                    throw;
                }
                compCC = composante;
                Module1.etiqueter(compCC, 0);
                Module1.calculer(compCC);
                Module1.getCaracteristiques(compCC, caracterisation);
            }
        }

        unsafe public void CalculeFeatureCC2(int debutX, int debutY, int debutZ)
        {
            // Reuses the labelled compCC and the window set by allocationMethodeTexture, computing
            // measures for the window starting at (debutX, debutY, debutZ); no copy or relabelling
            // happens here.
            Module1.calculer(compCC, debutX, debutY, debutZ);
            Module1.getCaracteristiques(compCC, caracterisation);
        }

        /** Evenement : Preparation des composantes connexes multi-seuils
 *  entrée : int nbBinarisation -> nombre de seuils
 */
        unsafe public void PreparationMultiCC(int nbBinarisation)
        {
            int k;
            // Thresholds are multiples of 255/nbBinarisation: 4 gives step 63 and thresholds 63,
            // 126, 189 and 252. nbBinarisation 0 makes this integer division throw
            // DivideByZeroException.
            int pas = 255 / nbBinarisation;
            int seuil = 0;
            /* les composantes d'une préparation précédente sont rendues */
            for (k = 0; compCCMulti != null && k < nbResolutionCC; k++)
            {
                Module1.supprimer((ComposanteConnexe*)*(int*)((int)compCCMulti + k * 4), 1U);
            }
            Module1.free(compCCMulti);
            // nbResolutionCC is updated before the table is rebuilt, so the release loop of the
            // next call walks the right count.
            nbResolutionCC = nbBinarisation;
            compCCMulti = (ComposanteConnexe**)Module1.malloc((uint)(nbBinarisation << 2));
            k = 0;
            if (k < nbBinarisation)
            {
                do
                {
                    seuil = pas + seuil;
                    // Each threshold rewrites imageNiBlack before its component object is built
                    // and labelled on it, so after the loop imageNiBlack holds the last
                    // threshold's result.
                    Binarisation((byte)seuil);
                    ComposanteConnexe* composante;
                    ComposanteConnexe* memoireComposante = (ComposanteConnexe*)Module1.@new(80U);
                    try
                    {
                        composante = memoireComposante != null ? Module1.construire(memoireComposante, imageNiBlack, largeur, hauteur, profondeur) : null;
                    }
                    catch
                    {
                        Module1.delete(memoireComposante);
                        throw;
                    }
                    *(int*)((int)compCCMulti + k * 4) = (int)composante;
                    Module1.etiqueter((ComposanteConnexe*)*(int*)((int)compCCMulti + k * 4), 0);
                    k = k + 1;
                }
                while (k < nbBinarisation);
            }
        }

        /** Evenement : Lecture des parametres d'une image Atys
 *  entrée : _iobuf* fichierImage -> fichier ouvert
 *  sortie : Remplissage de paramAtys, largeur et hauteur
 */
        unsafe public void LectureParamImgAtys(_iobuf* fichierImage)
        {
            // Reads the 48-byte header one field at a time, in file order: two 2-byte fields,
            // seven 4-byte fields, four 2-byte fields and two 4-byte fields, 2+2+28+8+8 = 48
            // bytes. Each read targets the next offset, so the order must be kept.
            void* param = Module1.malloc(48U);
            paramAtys = (ParamImgAtys*)param;
            Module1.fread(param, 2U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 2), 2U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 4), 4U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 8), 4U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 12), 4U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 16), 4U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 20), 4U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 24), 4U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 28), 4U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 32), 2U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 34), 2U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 36), 2U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 38), 2U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 40), 4U, 1U, fichierImage);
            Module1.fread((void*)((int)paramAtys + 44), 4U, 1U, fichierImage);
            // Width comes from the short at offset 34 and height from the one at 32; profondeur is
            // left unchanged.
            largeur = *(short*)((int)paramAtys + 34);
            hauteur = *(short*)((int)paramAtys + 32);
        }

        /** Evenement : Filtrage recursif ligne par ligne de l'image brute
 *  effet : resultat intermediaire dans ImgFiltreX, resultat final dans ImgFiltreY.
 */
        unsafe public void FiltrePasseHaut()
        {
            // Runs two recursive passes along each row of largeur samples, restarting at each row
            // so no state crosses rows. Pass one computes out[j] = in[j] +
            // 1.0774530172348022*out[j-1] - 0.4743571877479553*out[j-2]. Pass two computes
            // 0.5686753392219543*(a[j] - 1.9993000030517578*a[j-1] + a[j-2]). The first two
            // columns of a row have no history: pass one copies them and pass two only applies the
            // gain.
            int i, j, val;
            int l1 = 0;
            float* filtreX;


			if (l1 < hauteur)
			{

				do
				{
					j = 0;
					if (j < largeur)
					{
						do
						{
							// val is the row-major index of column j in row l1.
							val = j + (largeur * l1);
							switch (j)
							{
							case 0:
							case 1:
								*(float*)(((int)ImgFiltreX + val * 4)) = (float) * (short*)(((int)ImgBrute + val * 2));
								break;
							default:
								filtreX = this.ImgFiltreX;
								*(float*)(((int)filtreX + val * 4)) = (float)(*(short*)(((int)ImgBrute + val * 2)) - *(float*)(((int)filtreX + val * 4 - 4)) * (-1.0774530172348022) - *(float*)(((int)filtreX + val * 4 - 8)) * 0.4743571877479553);
								break;
							}

							j = j + 1;
						}
						while (j < largeur);
					}
					l1 = l1 + 1;

				}
				while (l1 < hauteur);
			}

			// The second pass reads only ImgFiltreX, so it must follow the complete first pass.
			l1 = 0;
			if (l1 < hauteur)
			{

				do
				{
					i = 0;
					if (i < largeur)
					{

						do
						{
							val = i + largeur * l1;
							switch (i)
							{
							case 0:
							case 1:
								*(float*)(((int)ImgFiltreY + val * 4)) = *(float*)(((int)ImgFiltreX + val * 4)) * 0.56867534f;
								break;
							default:
								filtreX = this.ImgFiltreX;
								*(float*)(((int)ImgFiltreY + val * 4)) = (float)((*(float*)(((int)filtreX + val * 4)) - *(float*)(((int)filtreX + val * 4 - 4)) * 1.9993000030517578 + *(float*)(((int)filtreX + val * 4 - 8))) * 0.5686753392219543);
								break;
							}

							i = i + 1;

						}
						while (i < largeur);
					}
					l1 = l1 + 1;
				}
				while (l1 < hauteur);
			}
		}

        /** Evenement : Effectue le redressement numerique d'une image
 *  entree : int indZ -> profondeur donnée
 *  sortie : redressement de l'image brute
 */
        unsafe public void RedressementNumerique(int indZ)
        {
            int k, j, i, n;
            int val;

            double z, x;
            float ng;
            float* ImgFiltreTemp;
            n = this.largeur;
            // largeur is narrowed to n/2 - 1 because each output sample consumes two consecutive
            // floats of ImgFiltreY; n 512 gives 255 outputs per row. Rotate90 reads this narrowed
            // value, so the field is restored only after that call.
            this.largeur = n / 2 - 1;

            j = 0;
            if (j < hauteur)
            {

                val = 0;

                do
                {
                    k = 0;
                    if (k < largeur)
                    {
                        i = val;
                        do
                        {
                            // i advances 8 bytes (two floats) per output and val advances n*4
                            // bytes (one full input row) per row, so output k of row j reads input
                            // floats 2k and 2k+1 of that row.
                            ImgFiltreTemp = (float*)((i + (int)ImgFiltreY));

                            x = *(float*)(((int)ImgFiltreTemp + 4));
                            // The output is the magnitude of the pair, sqrt(z^2 + x^2), times
                            // 2*sqrt(2): the pair (3, 4) gives 5 * 2.828 = 14.14.
                            z = *(float*)(((int)ImgFiltreTemp));
                            *(float*)(((int)ImgRedress + ((largeur * j + k) * 4))) =(float)(System.Math.Sqrt(z * z + x * x) * (System.Math.Sqrt(2.0) * 2));
                            k = k + 1;
                            i = i + 8;
                        }
                        while (k < largeur);
                    }
                    j = j + 1;
                    val = (n * 4) + val;
                }
                while (j < hauteur);
            }
			i = 0;
			if (i < (hauteur * largeur))
			{
				do
				{
					// Second stage: 4*sqrt(value), capped at 255. 14.14 gives 15.04, and any value
					// above about 4064 reaches the cap.
					ng = (float)(System.Math.Sqrt(*(float*)(((int)ImgRedress + i * 4))) * 4);
					if (ng > 255)
					{
						*(float*)(((int)ImgRedress + i * 4)) = 255;
					}
					else
					{
						*(float*)(((int)ImgRedress + i * 4)) = ng;
					}
					i = i + 1;
				} while (i < (hauteur * largeur));
			}

			// Writes the result into slice indZ of image while largeur still holds the narrowed
			// width.
			this.Rotate90(indZ);

			this.largeur = n;
		}


		/** Evenement : Effectue la rotation en 90 de l'image en fonction du tableau de stockage
		 *  entrée :int indZ -> profondeur donnée
		 */

		unsafe public void Rotate90(int indZ)
		{
			// Writes ImgRedress, largeur wide and hauteur tall, into image slice indZ as rows of
			// hauteur bytes. Source (j, k) goes to index (j + largeur*indZ + 1)*hauteur - k - 1,
			// which is row j of the slice, reversed. With hauteur 4 and indZ 0, (0, 0) lands at 3
			// and (0, 3) at 0. Values are truncated to a byte after RedressementNumerique has
			// capped them at 255.
			int k, j, val;

			j = 0;
			if (j < largeur)
			{
				int larg = hauteur;

				do
				{

					k = 0;
					if (k < larg)
					{
						do
						{

							val = largeur;
							*(sbyte*)(((int)image + ((((int)(j + val * indZ +1) * larg -(int)k) -1)))) =(sbyte) (((int)(byte)((uint)*(float*)((int)ImgRedress + ((int)(j + (val * k)) * 4))) & 255));

							k = k + 1;
							larg = hauteur;
						}
						while (k < larg);
					}
					j = j + 1;
				}
				while (j < largeur);
			}
	}
        /** Evenement : Permet d'obtenir les infos Atys
*  sortie : retourne un pointeur sur les infos patients de l'image atys
*/
        unsafe public sbyte *getInfoAtys()
        {

            // Returns a pointer 447 bytes into the block that patient points at, read as signed
            // bytes, so patient has to point at a loaded header.
            return (sbyte*)((((int)this.patient + 447)));
        }

        unsafe public void reCopie(int position, int la, int ha, int pro, byte* im)
        {

            int k = 0;
            int val = 0;
            int taille = 0;
            int w = 0;
            int i, j, f, temp1, temp2;
            byte* ligne;
            byte* source;
            int n = this.profondeur;

            // Chooses a quadrant of the destination: 0 covers x in [0, largeur/2) and y in [0,
            // hauteur/2), 1 the right half of x, 2 the lower half of y, and 3 both upper halves.
            // Any other position leaves k and val at 0, so nothing is copied.
            switch (position)
            {
                case 0:
                    k = 0;
                    w = 0;
                    val = this.largeur / 2;
                    taille = this.hauteur / 2;
                    break;
                case 1:
                    i = this.largeur;
                    k = i / 2;
                    w = 0;
                    val = i;
                    taille = this.hauteur / 2;
                    break;
                case 2:
                    k = 0;
                    j = this.hauteur;
                    w = j / 2;
                    val = this.largeur / 2;
                    taille = j;
                    break;
                case 3:
                    temp1 = this.largeur;
                    k = temp1 / 2;
                    temp2 = this.hauteur;
                    w = temp2 / 2;
                    val = temp1;
                    taille = temp2;
                    break;
            }


            j = k;
            if (k < val)
            {
                do
                {
                    int p = w;
                    if (w < taille)
                    {
                        // Destination voxel (j, p, f) takes source byte la*ha*(f+1) + la*(p - w +
                        // 1) + (j - k) + 1. The source im is thus read relative to the quadrant's
                        // own corner, one slice, one row and one column in, and must hold at least
                        // profondeur + 1 slices of la x ha.
                        ligne = (byte*)((int)im + ((ha + 1) * la - k + j) + 1);
                        do
                        {
                            f = 0;
                            if (0 < n)
                            {
                                source = ligne;
                                do
                                {
                                    *(byte*)((int)this.image + (this.hauteur * f + p) * this.largeur + j) = *source;
                                    f = f + 1;
                                    // Each step of la*ha moves the source one slice deeper while
                                    // the destination moves one slice.
                                    source = (byte*)(la * ha + (int)source);
                                }
                                while (f < n);
                            }
                            p = p + 1;
                            ligne = (byte*)(la + (int)ligne);
                        }
                        while (p < taille);
                    }

                    j = j + 1;
                }
                while (j < val);
            }

        }
        unsafe public void normaliseFctHaut(int larg, int haut, int prof)
        {
            // Works on larg*haut*prof floats of fctHaut in three passes. It finds the maximum and
            // scales everything to 0..255 by it. It then computes the mean and standard deviation
            // and sets to 255 any value within one deviation of 255.
            int i;
            int dim;
            float* fctHautTemp, tempReset, fctHautReset;
            float maxi;
            double x, x2;
            x = 0; x2 = 0;
            maxi = 0;

            dim = larg * haut * prof;
            i = dim;
            if (i > 0)
            {
                tempReset = this.fctHaut;
                uint num = (uint)i;
                do
                {
                    if (maxi < *tempReset)
                    {
                        maxi = *tempReset;
                    }

                    tempReset = (float*)(((int)tempReset + 4));
                    num = num - 1;
                }
                while (num > 0);
            }
            if (dim > 0)
            {
                // Division by the maximum: maximum 50 and value 20 give 102.
                fctHautReset = this.fctHaut;
                uint num = (uint)dim;
                do
                {
                    *fctHautReset = (float)((double)*fctHautReset / (double)maxi * 255);
                    fctHautReset = (float*)(((int)fctHautReset + 4));
                    num = num - 1;
                }
                while (num > 0);
            }
            double d1, d2;
            if (dim > 0)
            {
                fctHautTemp = this.fctHaut;
                uint num = (uint)dim;
                do
                {
                    // Accumulates the sum and the sum of squares in doubles for the mean and
                    // deviation below.
                    x = *fctHautTemp + x;
                    
                    x2 = (double) *fctHautTemp * (double) *fctHautTemp + x2;
                    
                    fctHautTemp = (float*)(((int)fctHautTemp + 4));
                    num = num - 1;
                }
                while (num > 0);
            }
            d1 = dim;
            x = x / d1;
            

            // Population standard deviation from the sums: sqrt(E[x^2] - E[x]^2).
            d2 = System.Math.Sqrt(x2 / d1 - x * x);
            i = dim;
            if (i > 0)
            {
                fctHautTemp = this.fctHaut;
                uint num = (uint)i;
                do
                {
                    // With deviation 20, a value of 240 gives 260 > 255 and becomes 255, while 230
                    // stays.
                    if ((double)*fctHautTemp + d2 > 255)
                    {
                        *fctHautTemp = 255;
                    }
                    

                    fctHautTemp = (float*)(((int)fctHautTemp + 4));
                    num = num - 1;
                }
                while (num > 0);
            }

        }
        private unsafe void ChargerImage(string path)
        {
            // Loads one picture file into slice indZ of the volume.
            System.Drawing.Bitmap picture;
            int height;
            using (System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            using (System.Drawing.Image lue = System.Drawing.Image.FromStream(file))
            {
                // The picture is copied into a new Bitmap inside the using blocks so the file
                // stream can close, since an Image made by FromStream needs its stream open for
                // its whole lifetime.
                picture = new System.Drawing.Bitmap(lue);
            }
            // largeur 0 marks an unsized volume: the dimensions come from this picture, and the
            // buffers are allocated once. Later pictures should have the same size: a smaller one
            // makes GetPixel throw, and a larger one is cropped to largeur x hauteur.
            if (largeur == 0)
            {
                largeur = picture.Width;
                height = picture.Height;
                hauteur = height;
                image = (byte*)Module1.newTableau((uint)(profondeur * largeur * height));
                imageOriginal = (byte*)Module1.newTableau((uint)(profondeur * hauteur * largeur));

                this.imgTemp = new System.Drawing.Bitmap(largeur, hauteur);

                // Color channels are kept only when rgb is 1; the gray slice is always computed.
                if (rgb == 1)
                {

                    this.imR = (byte*)Module1.newTableau((uint)(profondeur * hauteur * largeur));
                    this.imG = (byte*)Module1.newTableau((uint)(profondeur * hauteur * largeur));
                    this.imB = (byte*)Module1.newTableau((uint)(profondeur * hauteur * largeur));
                }
            }
            if (rgb == 1)
            {
                attributeColor(picture);
                CalculNdg(picture);
            }
            else
            {
                CalculNdg(picture);
            }
            picture.Dispose();
        }
        unsafe private void CalculNdg(System.Drawing.Bitmap picture)
        {
            // Fills slice indZ of image with the luma of each pixel, R*0.299 + G*0.587 + B*0.114
            // truncated to a byte, at index largeur*row + indZ*largeur*hauteur + column.
            int i;
            int heig = hauteur;
            int larg = largeur;
            double green;
            double red;
            System.Drawing.Color temp;
            int value = indZ * larg * heig;
            int Z2 = 0;
            if (0 < heig)
            {
                do
                {
                    i = 0;
                    if (0 < larg)
                    {
                        do
                        {
                            temp = picture.GetPixel(i, Z2);

                            double tempOne1, tempOne;
                            tempOne1 =  temp.G * 0.587;
                            red = temp.R * 0.299 + tempOne1;
                            green = temp.B * 0.114;
                            tempOne = red + green;
                            *(sbyte*)(((int)image + ((((largeur) * (Z2) + value +(int)i))))) =(sbyte) ((int)((byte)tempOne));

                            i++;
                            larg = largeur;
                        }
                        while (i < larg);
                    }
                    Z2 = Z2 + 1;
                }
                while (Z2 < hauteur);
            }
        }

        unsafe private void attributeColor(System.Drawing.Bitmap picture)
        {
            // Copies the R, G and B components of each pixel into imR, imG and imB at the same
            // slice-indZ index CalculNdg uses. The three buffers exist only when rgb was 1 at
            // allocation.
            int j, i;
            int hauteur1 = hauteur;
            int largeur1 = largeur;
            int val2 = indZ * largeur1 * hauteur1;
            System.Drawing.Color temp;
            byte* tempByte1, tempByte2, tempByte3;

            j = 0;
            if (0 < hauteur1)
            {
                do
                {
                    i = 0;
                    if (0 < largeur1)
                    {
                        do
                        {
                            temp = picture.GetPixel(i, j);
                            tempByte1 = (byte*)((int)imR + (largeur * j + val2) + i);
                            *tempByte1 = temp.R;
                            tempByte2 = (byte*)((int)imG + (largeur * j + val2) + i);
                            *tempByte2 = temp.G;
                            tempByte3 = (byte*)((int)imB + (largeur * j + val2) + i);
                            *tempByte3 = temp.B;
                            i = i + 1;
                            largeur1 = largeur;
                        }
                        while (i < largeur1);
                    }
                    j = j + 1;
                }
                while (j < hauteur);
            }
         }

        unsafe private void getImageOpenGlZ(int ind, byte* imageGluTemp)
        {
            // Resamples Z slice ind into a 256 x 256 RGB texture. Texel (pars, row) takes voxel
            // (largeur*pars/256, hauteur*row/256), rounded down, so largeur 100 maps pars 128 to x
            // 50. A slice wider than 256 is subsampled and a narrower one repeated.
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.hauteur * this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            // The pointer starts 2 bytes in, so contentTemp - 2, - 1 and 0 address the red, green
            // and blue bytes of the current texel; it advances 3 bytes per texel and 768 per row.
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.hauteur * j);
                    // Gray volumes write the same value into all three channels; color volumes
                    // read imR, imG and imB.
                    if (this.rgb == 0)
                    {
                        valeur = *(byte*)((int)this.image + largeurTemp * pasY + offset + pasX);
                        *(byte*)(((int)contentTemp - 2)) = valeur;
                        *(byte*)(((int)contentTemp - 1)) = valeur;
                        *(byte*)contentTemp = valeur;
                    }
                    else
                    {
                        *(byte*)(((int)contentTemp - 2)) = *(byte*)((int)imR + largeurTemp * pasY + offset + pasX);
                        *(byte*)(((int)contentTemp - 1)) = *(byte*)((int)imG + this.largeur * pasY + offset + pasX);
                        *(byte*)contentTemp = *(byte*)((int)imB + this.largeur * pasY + offset + pasX);
                    }
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Builds the texture of plane x = ind. Columns sample depth (profondeur*pars/256) and rows
        /// sample height, read at largeur*(hauteur*z + y) + ind.
        /// </summary>
        unsafe private void getImageOpenGlX(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof;
            prof = 0;
            byte valeur;
            int hauteurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    pasX =(int)( 0.00390625 * this.profondeur * pars);
                    hauteurTemp = this.hauteur;
                    pasY =(int)( 0.00390625 * hauteurTemp * j);
                    if (this.rgb == 0)
                    {
                        valeur = *(byte*)(((int)image + ((((largeur * (hauteurTemp * pasX +(int)pasY) +(int) ind))))));
                        *(byte*)(((int)contentTemp - 2)) = valeur;
                        *(byte*)(((int)contentTemp - 1)) = valeur;
                        *(byte*)contentTemp = valeur;
                    }
                    else
                    {
                        *(byte*)(((int)contentTemp - 2)) = *(byte*)((int)imR + largeur * (hauteurTemp * pasX + pasY) + ind);
                        *(byte*)(((int)contentTemp - 1)) = *(byte*)((int)imG + (this.hauteur * pasX + pasY) * largeur + ind);
                        *(byte*)contentTemp = *(byte*)((int)imB + (this.hauteur * pasX + pasY) * largeur + ind);
                    }
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Builds the texture of plane y = ind. Columns sample width and rows sample depth, read at
        /// hauteur*largeur*z + largeur*ind + x.
        /// </summary>
        unsafe private void getImageOpenGlY(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.profondeur * j);
                    if (this.rgb == 0)
                    {
                        valeur = *(byte*)((int)image + hauteur * largeurTemp * pasY + offset + pasX);
                        *(byte*)(((int)contentTemp - 2)) = valeur;
                        *(byte*)(((int)contentTemp - 1)) = valeur;
                        *(byte*)contentTemp = valeur;
                    }
                    else
                    {
                        *(byte*)(((int)contentTemp - 2)) = *(byte*)((int)imR + hauteur * largeurTemp * pasY + offset + pasX);
                        *(byte*)(((int)contentTemp - 1)) = *(byte*)((int)imG + hauteur * largeur * pasY + offset + pasX);
                        *(byte*)contentTemp = *(byte*)((int)imB + hauteur * largeur * pasY + offset + pasX);
                    }
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Same sampling as getImageOpenGlZ, but from imageNiBlack, always gray and ignoring rgb;
        /// imageNiBlack must exist.
        /// </summary>
        unsafe private void getImageBinaireOpenGlZ(int ind, byte* imageGluTemp)
        {
        
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.hauteur * this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp+2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.hauteur * j);
                    valeur = *(byte*)(largeurTemp * pasY + pasX + offset + (int)imageNiBlack);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane x = ind of imageNiBlack, sampled as in getImageOpenGlX.
        /// </summary>
        unsafe private void getImageBinaireOpenGlX(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof;
            prof = 0;
            byte valeur;
            int hauteurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    pasX =(int)( 0.00390625 * this.profondeur * pars);
                    hauteurTemp = this.hauteur;
                    pasY =(int)( 0.00390625 * hauteurTemp * j);
                    valeur =(byte) *(byte*)(((int)((hauteurTemp * pasX + pasY) * this.largeur + (int)imageNiBlack + ind)));
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane y = ind of imageNiBlack, sampled as in getImageOpenGlY.
        /// </summary>
        unsafe private void getImageBinaireOpenGlY(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.profondeur * j);
                    valeur = *(byte*)(hauteur * largeurTemp * pasY + pasX + offset + (int)imageNiBlack);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Z slice of imageAutocorrelation, sampled as in getImageOpenGlZ; Autocorrelation() must
        /// have filled it.
        /// </summary>
        unsafe private void getImageAutocorrelationOpenGlZ(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.hauteur * this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.hauteur * j);
                    valeur = *(byte*)(largeurTemp * pasY + pasX + offset + (int)imageAutocorrelation);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane x = ind of imageAutocorrelation, sampled as in getImageOpenGlX.
        /// </summary>
        unsafe private void getImageAutocorrelationOpenGlX(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof;
            prof = 0;
            byte valeur;
            int hauteurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    pasX =(int)( 0.00390625 * this.profondeur * pars);
                    hauteurTemp = this.hauteur;
                    pasY =(int)( 0.00390625 * hauteurTemp * j);
                    valeur =(byte) *(byte*)(((int)((hauteurTemp * pasX + pasY) * this.largeur + (int)imageAutocorrelation + ind)));
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane y = ind of imageAutocorrelation, sampled as in getImageOpenGlY.
        /// </summary>
        unsafe private void getImageAutocorrelationOpenGlY(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double y = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.profondeur * y);
                    valeur = *(byte*)(hauteur * largeurTemp * pasY + pasX + offset + (int)imageAutocorrelation);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Z slice of the shifted magnitude imageFFT, so the zero frequency appears at the texture
        /// center; FastFourierTransform must have run.
        /// </summary>
        unsafe private void getImageFFTOpenGlZ(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.hauteur * this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double y = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int) ( 0.00390625 * largeurTemp * pars);
                    pasY = (int)( 0.00390625 * this.hauteur * y);
                    valeur = *(byte*)(largeurTemp * pasY + pasX + offset + (int)imageFFT);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane x = ind of imageFFT, sampled as in getImageOpenGlX.
        /// </summary>
        unsafe private void getImageFFTOpenGlX(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof;
            prof = 0;
            byte valeur;
            int hauteurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    pasX =(int)( 0.00390625 * this.profondeur * pars);
                    hauteurTemp = this.hauteur;
                    pasY =(int)( 0.00390625 * hauteurTemp * j);
                    valeur =(byte) *(byte*)(((int)((hauteurTemp * pasX + pasY) * this.largeur + (int)imageFFT + ind)));
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane y = ind of imageFFT, sampled as in getImageOpenGlY.
        /// </summary>
        unsafe private void getImageFFTOpenGlY(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.profondeur * j);
                    valeur = *(byte*)(hauteur * largeurTemp * pasY + pasX + offset + (int)imageFFT);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Z slice of imagePhase, filled by FastFourierTransform together with imageFFT.
        /// </summary>
        unsafe private void getImageFFTPhaseOpenGlZ(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.hauteur * this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.hauteur * j);
                    valeur = *(byte*)(largeurTemp * pasY + pasX + offset + (int)imagePhase);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane x = ind of imagePhase, sampled as in getImageOpenGlX.
        /// </summary>
        unsafe private void getImageFFTPhaseOpenGlX(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof;
            prof = 0;
            byte valeur;
            int hauteurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    pasX =(int)( 0.00390625 * this.profondeur * pars);
                    hauteurTemp = this.hauteur;
                    pasY =(int)( 0.00390625 * hauteurTemp * j);
                    valeur =(byte) *(byte*)(((int)((hauteurTemp * pasX + pasY) * this.largeur + (int)imagePhase + ind)));
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane y = ind of imagePhase, sampled as in getImageOpenGlY.
        /// </summary>
        unsafe private void getImageFFTPhaseOpenGlY(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.profondeur * j);
                    valeur = *(byte*)(hauteur * largeurTemp * pasY + pasX + offset + (int)imagePhase);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Z slice of imageSegmente, which must have been filled with a full-size volume before
        /// this runs.
        /// </summary>
        unsafe private void getImageSegmenteOpenGlZ(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.hauteur * this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.hauteur * j);
                    valeur = *(byte*)(largeurTemp * pasY + pasX + offset + (int)imageSegmente);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane x = ind of imageSegmente, sampled as in getImageOpenGlX.
        /// </summary>
        unsafe private void getImageSegmenteOpenGlX(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof;
            prof = 0;
            byte valeur;
            int hauteurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    pasX =(int)( 0.00390625 * this.profondeur * pars);
                    hauteurTemp = this.hauteur;
                    pasY =(int)( 0.00390625 * hauteurTemp * j);
                    valeur =(byte) *(byte*)(((int)((hauteurTemp * pasX + pasY) * this.largeur + (int)imageSegmente + ind)));
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Plane y = ind of imageSegmente, sampled as in getImageOpenGlY.
        /// </summary>
        unsafe private void getImageSegmenteOpenGlY(int ind, byte* imageGluTemp)
        {
            byte* contentTemp;
            int pasX, pasY, pars, prof, offset;
            offset = this.largeur * ind;
            prof = 0;
            byte valeur;
            int largeurTemp;
            byte* imageGluTempTemp = (byte*)((int)imageGluTemp + 2);
            do
            {
                pars = 0;
                double j = prof;
                contentTemp = imageGluTempTemp;
                do
                {
                    largeurTemp = this.largeur;
                    pasX =(int)( 0.00390625 * largeurTemp * pars);
                    pasY =(int)( 0.00390625 * this.profondeur * j);
                    valeur = *(byte*)(hauteur * largeurTemp * pasY + pasX + offset + (int)imageSegmente);
                    *(byte*)(((int)contentTemp - 2)) = valeur;
                    *(byte*)(((int)contentTemp - 1)) = valeur;
                    *(byte*)contentTemp = valeur;
                    pars = pars + 1;
                    contentTemp = (byte*)(((int)contentTemp + 3));
                }
                while (pars < 256);
                prof = prof + 1;
                imageGluTempTemp = contentTemp;
            }
            while (prof < 256);
        }
        /// <summary>
        /// Rescales nine features to 0..255 across all nbCaracterisations records, which lie 92
        /// bytes apart starting at caracterisation. For each feature, it finds min and max over the
        /// records and writes (v - min)*255/(max - min) through the matching setter; if every
        /// record has the same value, each gets 0. Record 0 seeds min and max, so at least one
        /// record must exist.
        /// </summary>
        unsafe private void normalisationCaracteristiques()
        {
            double mini, maxi, ecart;
            float valeur;
            int i;
            Cvecto* tempCarac, tabNorm;

            tabNorm = this.caracterisation;
            // The float at byte offset 24 of each record is the one written back by
            // setTextureContraste; values 2, 5 and 8 become 0, 127.5 and 255.
            maxi = *(float*)(((int)tabNorm + 24));
            mini = maxi;
            for (i = 1; i < this.nbCaracterisations; i++)
            {
                valeur = *(float*)((int)tabNorm + i * 92 + 24);
                if (mini > valeur)
                {
                    mini = valeur;
                }
                if (maxi < valeur)
                {
                    maxi = valeur;
                }
            }
            if (mini < maxi)
            {
                ecart = maxi - mini;
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    tempCarac = (Cvecto*)((int)this.caracterisation + i * 92);
                    Module1.setTextureContraste(tempCarac, (float)((*(float*)(((int)tempCarac + 24)) - mini) / ecart * 255));
                }
            }
            else
            {
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    Module1.setTextureContraste((Cvecto*)((int)this.caracterisation + i * 92), (float)0);
                }
            }
            tabNorm = this.caracterisation;
            // Same pass for the float at offset 28, written back by setEntropie.
            maxi = *(float*)(((int)tabNorm + 28));
            mini = maxi;
            for (i = 1; i < this.nbCaracterisations; i++)
            {
                valeur = *(float*)((int)tabNorm + i * 92 + 28);
                if (mini > valeur)
                {
                    mini = valeur;
                }
                if (maxi < valeur)
                {
                    maxi = valeur;
                }
            }
            if (mini < maxi)
            {
                ecart = maxi - mini;
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    tempCarac = (Cvecto*)((int)this.caracterisation + i * 92);
                    Module1.setEntropie(tempCarac, (float)((*(float*)(((int)tempCarac + 28)) - mini) * 255 / ecart));
                }
            }
            else
            {
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    Module1.setEntropie((Cvecto*)((int)this.caracterisation + i * 92), (float)0);
                }
            }
            tabNorm = this.caracterisation;
            // Same pass for the float at offset 32, written back by setCorrelation.
            maxi = *(float*)(((int)tabNorm + 32));
            mini = maxi;
            for (i = 1; i < this.nbCaracterisations; i++)
            {
                valeur = *(float*)((int)tabNorm + i * 92 + 32);
                if (mini > valeur)
                {
                    mini = valeur;
                }
                if (maxi < valeur)
                {
                    maxi = valeur;
                }
            }
            if (mini < maxi)
            {
                ecart = maxi - mini;
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    tempCarac = (Cvecto*)((int)this.caracterisation + i * 92);
                    Module1.setCorrelation(tempCarac, (float)((*(float*)(((int)tempCarac + 32)) - mini) * 255 / ecart));
                }
            }
            else
            {
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    Module1.setCorrelation((Cvecto*)((int)this.caracterisation + i * 92), (float)0);
                }
            }
            tabNorm = this.caracterisation;
            // Same pass for the float at offset 36, written back by setAngularSecondMoment.
            maxi = *(float*)(((int)tabNorm + 36));
            mini = maxi;
            for (i = 1; i < this.nbCaracterisations; i++)
            {
                valeur = *(float*)((int)tabNorm + i * 92 + 36);
                if (mini > valeur)
                {
                    mini = valeur;
                }
                if (maxi < valeur)
                {
                    maxi = valeur;
                }
            }
            if (mini < maxi)
            {
                ecart = maxi - mini;
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    tempCarac = (Cvecto*)((int)this.caracterisation + i * 92);
                    Module1.setAngularSecondMoment(tempCarac, (float)((*(float*)(((int)tempCarac + 36)) - mini) * 255 / ecart));
                }
            }
            else
            {
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    Module1.setAngularSecondMoment((Cvecto*)((int)this.caracterisation + i * 92), (float)0);
                }
            }
            tabNorm = this.caracterisation;
            // Same pass for the float at offset 40, written back by setAverage.
            maxi = *(float*)(((int)tabNorm + 40));
            mini = maxi;
            for (i = 1; i < this.nbCaracterisations; i++)
            {
                valeur = *(float*)((int)tabNorm + i * 92 + 40);
                if (mini > valeur)
                {
                    mini = valeur;
                }
                if (maxi < valeur)
                {
                    maxi = valeur;
                }
            }
            if (mini < maxi)
            {
                ecart = maxi - mini;
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    tempCarac = (Cvecto*)((int)this.caracterisation + i * 92);
                    Module1.setAverage(tempCarac, (float)((*(float*)(((int)tempCarac + 40)) - mini) * 255 / ecart));
                }
            }
            else
            {
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    Module1.setAverage((Cvecto*)((int)this.caracterisation + i * 92), (float)0);
                }
            }
            tabNorm = this.caracterisation;
            // Same pass for the float at offset 44, written back by setHomogeneite.
            maxi = *(float*)(((int)tabNorm + 44));
            mini = maxi;
            for (i = 1; i < this.nbCaracterisations; i++)
            {
                valeur = *(float*)((int)tabNorm + i * 92 + 44);
                if (mini > valeur)
                {
                    mini = valeur;
                }
                if (maxi < valeur)
                {
                    maxi = valeur;
                }
            }
            if (mini < maxi)
            {
                ecart = maxi - mini;
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    tempCarac = (Cvecto*)((int)this.caracterisation + i * 92);
                    Module1.setHomogeneite(tempCarac, (float)((*(float*)(((int)tempCarac + 44)) - mini) * 255 / ecart));
                }
            }
            else
            {
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    Module1.setHomogeneite((Cvecto*)((int)this.caracterisation + i * 92), (float)0);
                }
            }
            tabNorm = this.caracterisation;
            // Same pass for the float at offset 56, written back by setMaxp.
            maxi = *(float*)(((int)tabNorm + 56));
            mini = maxi;
            for (i = 1; i < this.nbCaracterisations; i++)
            {
                valeur = *(float*)((int)tabNorm + i * 92 + 56);
                if (mini > valeur)
                {
                    mini = valeur;
                }
                if (maxi < valeur)
                {
                    maxi = valeur;
                }
            }
            if (mini < maxi)
            {
                ecart = maxi - mini;
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    tempCarac = (Cvecto*)((int)this.caracterisation + i * 92);
                    Module1.setMaxp(tempCarac, (float)((*(float*)(((int)tempCarac + 56)) - mini) * 255 / ecart));
                }
            }
            else
            {
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    Module1.setMaxp((Cvecto*)((int)this.caracterisation + i * 92), (float)0);
                }
            }
            tabNorm = this.caracterisation;
            // Variance pass: the minimum test reads the float at offset 48, while the other reads
            // and the rescale go through getVariance.
            maxi = *(float*)(((int)tabNorm + 48));
            mini = maxi;
            for (i = 1; i < this.nbCaracterisations; i++)
            {
                tempCarac = (Cvecto*)((int)tabNorm + i * 92);
                if (mini > *(float*)(((int)tempCarac + 48)))
                {
                    mini = Module1.getVariance(tempCarac);
                }
                if (maxi < Module1.getVariance(tempCarac))
                {
                    maxi = Module1.getVariance(tempCarac);
                }
            }
            if (mini < maxi)
            {
                ecart = maxi - mini;
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    tempCarac = (Cvecto*)((int)this.caracterisation + i * 92);
                    Module1.setVariance(tempCarac, (float)((Module1.getVariance(tempCarac) - mini) * 255 / ecart));
                }
            }
            else
            {
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    Module1.setVariance((Cvecto*)((int)this.caracterisation + i * 92), (float)0);
                }
            }
            tabNorm = this.caracterisation;
            // Difference-variance pass, read and written only through getDiffVariance and
            // setDiffVariance.
            maxi = Module1.getDiffVariance(tabNorm);
            mini = maxi;
            for (i = 1; i < this.nbCaracterisations; i++)
            {
                tempCarac = (Cvecto*)((int)tabNorm + i * 92);
                if (mini > Module1.getDiffVariance(tempCarac))
                {
                    mini = Module1.getDiffVariance(tempCarac);
                }
                if (maxi < Module1.getDiffVariance(tempCarac))
                {
                    maxi = Module1.getDiffVariance(tempCarac);
                }
            }
            if (mini < maxi)
            {
                ecart = maxi - mini;
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    tempCarac = (Cvecto*)((int)this.caracterisation + i * 92);
                    Module1.setDiffVariance(tempCarac, (float)((Module1.getDiffVariance(tempCarac) - mini) * 255 / ecart));
                }
            }
            else
            {
                for (i = 0; i < this.nbCaracterisations; i++)
                {
                    Module1.setDiffVariance((Cvecto*)((int)this.caracterisation + i * 92), (float)0);
                }
            }
        }
        unsafe private void Cimage3DtoCimageTroisD(CImage3D* im)
        {
            // Rebuilds image from a native volume object. The int at offset 8 is the plane count
            // (profondeur), and the int at offset 4 points at plane descriptors 12 bytes apart
            // whose data donneesPlan returns. The int at offset 0 multiplies y, so it acts as the
            // row stride. Width and height come from the first descriptor, or 0 when there are no
            // planes.
            int x, y, z, dim;
            byte* source;
            int larg, haut;

            if (*(int*)((int)im + 8) == 0) { larg = 0; } else { larg = Module1.largeurPlan(*(int*)((int)im + 4)); }
            largeur = larg;
            if (*(int*)((int)im + 8) == 0) { haut = 0; } else { haut = Module1.hauteurPlan(*(int*)((int)im + 4)); }
            hauteur = haut;
            profondeur = *(int*)((int)im + 8);
            dim = largeur * haut;
            // image is reallocated to the new size, while imageOriginal and the other volumes keep
            // their old size.
            if (image != null)
            {
                Module1.free(image);
            }
            image = (byte*)Module1.malloc((uint)(profondeur * hauteur * largeur));
            for (x = 0; x < largeur; x++)
            {
                for (y = 0; y < hauteur; y++)
                {
                    for (z = 0; z < profondeur; z++)
                    {
                        // Voxel (x, y, z) is read at data(plane z) + stride*y + x and stored at x
                        // + largeur*y + largeur*hauteur*z.
                        source = (byte*)(*(int*)im * y + (x + (int)Module1.donneesPlan(12 * z + *(int*)((int)im + 4))));
                        *(byte*)((int)image + largeur * y + dim * z + x) = *source;
                    }
                }
            }
        }
        /// <summary>
        /// Copies VolumeData into image with the same addressing. VolumeData must exist and match
        /// the current dimensions, since image is not reallocated.
        /// </summary>
        unsafe private void Cimage3DtoCimageTroisD()
        {
            int x, y, z, dim;
            byte* source;
            CImage3D* volume;

            dim = largeur * hauteur;
            for (x = 0; x < largeur; x++)
            {
                for (y = 0; y < hauteur; y++)
                {
                    for (z = 0; z < profondeur; z++)
                    {
                        volume = this.VolumeData;
                        source = (byte*)(*(int*)volume * y + (x + (int)Module1.donneesPlan(*(int*)((int)volume + 4) + 12 * z)));
                        *(byte*)((int)image + largeur * y + dim * z + x) = *source;
                    }
                }
            }
        }
        /// <summary>
        /// Writes image into an existing native volume with the same addressing, so the volume must
        /// have at least profondeur planes of largeur x hauteur.
        /// </summary>
        unsafe private void CimageTroisDtoCimage3D(CImage3D* volume)
        {
            int x, y, z, dim;
            byte* destination;

            dim = largeur * hauteur;
            for (x = 0; x < largeur; x++)
            {
                for (y = 0; y < hauteur; y++)
                {
                    for (z = 0; z < profondeur; z++)
                    {
                        destination = (byte*)(*(int*)volume * y + (x + (int)Module1.donneesPlan(*(int*)((int)volume + 4) + 12 * z)));
                        *destination = *(byte*)((int)image + largeur * y + dim * z + x);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces VolumeData with a new 16-byte volume object of the current dimensions and
        /// copies image into it.
        /// </summary>
        unsafe private void CimageTroisDtoCimage3D()
        {
            int x, y, z, dim;
            byte* destination;
            CImage3D* volume;

            dim = hauteur * largeur;
            CImage3D* ancienVolume = VolumeData;
            if (ancienVolume != null)
            {
                Module1.detruire(ancienVolume);
                Module1.delete(ancienVolume);
            }
            CImage3D* nouveauVolume;
            CImage3D* memoireVolume = (CImage3D*)Module1.@new(16U);
            try
            {
                nouveauVolume = memoireVolume != null ? Module1.construire(memoireVolume, largeur, hauteur, profondeur) : null;
            }
            catch
            {
                Module1.delete(memoireVolume);
                throw;
            }
            VolumeData = nouveauVolume;
            for (x = 0; x < largeur; x++)
            {
                for (y = 0; y < hauteur; y++)
                {
                    for (z = 0; z < profondeur; z++)
                    {
                        volume = VolumeData;
                        destination = (byte*)(*(int*)volume * y + (x + (int)Module1.donneesPlan(*(int*)((int)volume + 4) + 12 * z)));
                        *destination = *(byte*)((int)image + largeur * y + dim * z + x);
                    }
                }
            }
        }
        /// <summary>
        /// Mean of the nonzero bytes in the 3 x 3 x 3 neighbourhood of (i, j, k), clipped to a dimx
        /// x dimy x dimz buffer, with the center included. Zeros are ignored, so neighbours 10, 20
        /// and 30 with the rest 0 give 20, and no nonzero neighbour gives 0.
        /// </summary>
        unsafe private int ComputeMoyUpSample(int i, int j, int k, byte* imgUpsample, int dimx, int dimy, int dimz)
        {
            int dx, dy;
            byte valeur;
            int cmpt = 0, moy = 0;
            int somme = 0;

            for (dx = -1; dx < 2; dx++)
            {
                for (dy = -1; dy < 2; dy++)
                {
                    if (i + dx >= 0)
                    {
                        // The three tests cover the slices k - 1, k and k + 1 for the same (i +
                        // dx, j + dy) column, each clipped on its own.
                        if (i + dx < dimx && j + dy >= 0 && j + dy < dimy && k - 1 >= 0 && k - 1 < dimz)
                        {
                            valeur = *(byte*)((int)imgUpsample + ((dimy * (k - 1) + j + dy) * dimx + i + dx));
                            if (valeur != 0)
                            {
                                somme = valeur + somme;
                                cmpt = cmpt + 1;
                            }
                        }
                        if (i + dx < dimx && j + dy >= 0 && j + dy < dimy && k >= 0 && k < dimz)
                        {
                            valeur = *(byte*)((int)imgUpsample + ((dimy * k + j + dy) * dimx + i + dx));
                            if (valeur != 0)
                            {
                                somme = valeur + somme;
                                cmpt = cmpt + 1;
                            }
                        }
                        if (i + dx < dimx && j + dy >= 0 && j + dy < dimy && k + 1 >= 0 && k + 1 < dimz)
                        {
                            valeur = *(byte*)((int)imgUpsample + ((dimy * (k + 1) + j + dy) * dimx + i + dx));
                            if (valeur != 0)
                            {
                                somme = valeur + somme;
                                cmpt = cmpt + 1;
                            }
                        }
                    }
                }
            }
            if (cmpt != 0)
            {
                moy = somme / cmpt;
            }
            return moy;
        }
        /// <summary>
        /// Majority vote over the nonzero bytes in the 3 x 3 x 3 neighbourhood: count[n] is
        /// incremented for each neighbour equal to liste[n], and the entry with the highest count
        /// wins. count is only incremented here, so the caller must zero it; ties go to the lower
        /// index, and no match returns liste[0].
        /// </summary>
        unsafe private int ComputeMaxUpSample(int i, int j, int k, byte* imgUpsample, int dimx, int dimy, int dimz, byte* liste, int size, byte* count)
        {
            int dx, y, z, n, nombre;
            byte valeur;
            int nmaxtotal = 0;
            int nmax = 0;

            for (dx = -1; dx < 2; dx++)
            {
                for (y = j - 1; y < j + 2; y++)
                {
                    for (z = k - 1; z < k + 2; z++)
                    {
                        if (i + dx >= 0 && i + dx < dimx && y >= 0 && y < dimy && z >= 0 && z < dimz)
                        {
                            valeur = *(byte*)((int)imgUpsample + (dimy * z + y) * dimx + i + dx);
                            if (valeur != 0)
                            {
                                for (n = 0; n < size; n++)
                                {
                                    // A value present twice in liste increments both of its
                                    // entries.
                                    if (valeur == *(byte*)((int)liste + n))
                                    {
                                        *(byte*)((int)count + n) = (byte)(*(byte*)((int)count + n) + 1);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            for (n = 0; n < size; n++)
            {
                nombre = *(byte*)(((int)count + n));
                if (nombre > nmaxtotal)
                {
                    nmaxtotal = nombre;
                    nmax = n;
                }
            }
            return *(byte*)(((int)liste + nmax));
        }
        /// <summary>
        /// Tells the garbage collector not to finalize this object, then calls the type's
        /// non-public Finalize through reflection, so the cleanup runs now and the collector does
        /// not run it again.
        /// </summary>
        public void ReleaseResources()
        {
            System.GC.SuppressFinalize(this);
            typeof(CImageTroisD).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
        }
	}
}
