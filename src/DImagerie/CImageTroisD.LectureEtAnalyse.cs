using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace DImagerie
{
    // CImageTroisD : lecture des volumes et de la configuration, croissance de région,
    // caractéristiques du cube et classification.
    public partial class CImageTroisD
    {
        // Fichier de configuration, dans le dossier du volume : une ligne « Cle=valeur » par
        // paramètre (clé = nom du champ sans « Param »).
        public const string FICHIER_CONFIG = "configuration.txt";

        // Écart de niveau de gris au germe que tolère la croissance de région.
        public const int SEUIL_CROISSANCE = 20;

        // Énergies des sous-bandes d'ondelettes du dernier cube (7 par niveau, puis l'approximation).
        public unsafe float* energiesWavelet;
        public int nbEnergiesWavelet;

        /** Evenement : Destruction de l'image 3D
         *  effet : libération de toute la mémoire native
         */
        unsafe ~CImageTroisD()
        {
            byte*[] tampons = { image, imageOriginal, imR, imG, imB, imageNiBlack, imageAutocorrelation, imageFFT, imagePhase, imageSegmente };
            foreach (byte* tampon in tampons)
            {
                Module1.free(tampon);
            }
            image = imageOriginal = imR = imG = imB = imageNiBlack = imageAutocorrelation = imageFFT = imagePhase = imageSegmente = null;
            LibererTextures(ref imageOpenGlX, largeur);
            LibererTextures(ref imageOpenGlY, hauteur);
            LibererTextures(ref imageOpenGlZ, profondeur);
            if (caracterisation != null)
            {
                Module1.supprimer(caracterisation, 1U);
                caracterisation = null;
            }
            if (HaralickFeaturesMatrix != null)
            {
                Module1.supprimer(HaralickFeaturesMatrix, 1U);
                HaralickFeaturesMatrix = null;
            }
            if (compCC != null)
            {
                Module1.supprimer(compCC, 1U);
                compCC = null;
            }
            if (wavelet != null)
            {
                Module1.detruire(wavelet);
                Module1.delete(wavelet);
                wavelet = null;
            }
            if (maillage != null)
            {
                CMaillageTriangleChRegion.Detruire(maillage);
                maillage = null;
            }
            Module1.fftw_free(spatial);
            Module1.fftw_free(frequency);
            void*[] autres = { rose, direction, indColor, tempModule, tabdir, paramAtys, patient, ImgBrute, ImgFiltreX, ImgFiltreY, ImgRedress, tempCroissanceRegion, energiesWavelet };
            foreach (void* autre in autres)
            {
                Module1.free(autre);
            }
            spatial = frequency = null;
            rose = tabdir = indColor = null;
            direction = null;
            tempModule = null;
            paramAtys = null;
            patient = null;
            ImgBrute = null;
            ImgFiltreX = ImgFiltreY = ImgRedress = energiesWavelet = null;
            tempCroissanceRegion = null;
        }

        private unsafe void LibererTextures(ref byte** table, int nombre)
        {
            if (table != null)
            {
                for (int i = 0; i < nombre; i++)
                {
                    Module1.free((void*)*(int*)((int)table + i * 4));
                }
                Module1.free(table);
                table = null;
            }
        }

        // Dimensions du volume, image et image originale allouées, image de l'aperçu.
        private unsafe void AllouerVolume(int largeur, int hauteur, int profondeur)
        {
            this.largeur = largeur;
            this.hauteur = hauteur;
            this.profondeur = profondeur;
            image = (byte*)Module1.newTableau((uint)(largeur * hauteur * profondeur));
            imageOriginal = (byte*)Module1.newTableau((uint)(largeur * hauteur * profondeur));
            imgTemp = new System.Drawing.Bitmap(largeur, hauteur);
        }

        // Recopie image dans imageOriginal, que preparationTexture(…, 0) remet dans image.
        private unsafe void GarderOriginal()
        {
            for (int k = 0; k < largeur * hauteur * profondeur; k++)
            {
                imageOriginal[k] = image[k];
            }
        }

        // Voxels de 8 bits, x le plus rapide, lus depuis le fichier ouvert.
        private unsafe void LireVoxels(Stream flux, System.Windows.Forms.ProgressBar barre)
        {
            int coupe = largeur * hauteur;
            byte[] ligne = new byte[coupe];
            barre.Maximum = profondeur;
            for (int z = 0; z < profondeur; z++)
            {
                flux.Read(ligne, 0, coupe);
                Marshal.Copy(ligne, 0, (IntPtr)(image + z * coupe), coupe);
                barre.Value = z + 1;
            }
            GarderOriginal();
        }

        /** Evenement : Lecture d'un fichier .3d
         *  entrée : sbyte* nomFichier -> fichier texte : profondeur, indicateur couleur (1 rgb,
         *           0 ndg), puis une image par coupe, relative au fichier .3d
         */
        unsafe public void LireFichierStandard(sbyte* nomFichier, System.Windows.Forms.ProgressBar barre)
        {
            string nom = Marshal.PtrToStringAnsi((IntPtr)nomFichier);
            string dossier = Path.GetDirectoryName(nom);
            string[] lignes = File.ReadAllLines(nom);
            profondeur = int.Parse(lignes[0].Trim());
            rgb = int.Parse(lignes[1].Trim());
            largeur = 0;
            barre.Maximum = profondeur;
            for (indZ = 0; indZ < profondeur; indZ++)
            {
                ChargerImage(Path.Combine(dossier, lignes[2 + indZ].Trim()));
                barre.Value = indZ + 1;
            }
            GarderOriginal();
            OriginPath = nom;
        }

        /** Evenement : Lecture d'un fichier Telbenor (.ham)
         *  entrée : sbyte* nomFichier -> largeur, hauteur, profondeur (entiers de 32 bits petit-
         *           boutistes) puis les voxels de 8 bits, x le plus rapide
         */
        unsafe public void LireFichierTelbenor(sbyte* nomFichier, System.Windows.Forms.ProgressBar barre)
        {
            string nom = Marshal.PtrToStringAnsi((IntPtr)nomFichier);
            using (BinaryReader lecteur = new BinaryReader(File.OpenRead(nom)))
            {
                int l = lecteur.ReadInt32(), h = lecteur.ReadInt32(), p = lecteur.ReadInt32();
                AllouerVolume(l, h, p);
                LireVoxels(lecteur.BaseStream, barre);
            }
            OriginPath = nom;
        }

        /** Evenement : Lecture d'un fichier brut (.raw) de voxels de 8 bits, x le plus rapide
         */
        unsafe public void LireFichierRaw(sbyte* nomFichier, int hauteur, int largeur, int profondeur, System.Windows.Forms.ProgressBar barre)
        {
            string nom = Marshal.PtrToStringAnsi((IntPtr)nomFichier);
            AllouerVolume(largeur, hauteur, profondeur);
            using (FileStream flux = File.OpenRead(nom))
            {
                LireVoxels(flux, barre);
            }
            OriginPath = nom;
        }

        /** Evenement : Ouverture d'une image Atys
         *  entrée : sbyte* nomFichier -> paramètres (48 octets), entête patient (512 octets), puis
         *           par coupe hauteur lignes de largeur échantillons bruts de 16 bits
         *  sortie : chaque coupe filtrée, redressée et tournée de 90° : le volume a pour largeur
         *           la hauteur brute et pour hauteur largeur / 2 - 1
         */
        unsafe public void OuvertureAtys(sbyte* nomFichier, System.Windows.Forms.ProgressBar barre)
        {
            _iobuf* fichier = Module1.fopen(nomFichier, "rb");
            LectureParamImgAtys(fichier);
            patient = (EnteteAtys*)Module1.malloc(512U);
            Module1.fread(patient, 512U, 1U, fichier);
            int n = largeur, h = hauteur;
            profondeur = paramAtys->nbCoupes;
            ImgBrute = (short*)Module1.malloc((uint)(n * h * 2));
            ImgFiltreX = (float*)Module1.malloc((uint)(n * h * 4));
            ImgFiltreY = (float*)Module1.malloc((uint)(n * h * 4));
            ImgRedress = (float*)Module1.malloc((uint)((n / 2 - 1) * h * 4));
            image = (byte*)Module1.newTableau((uint)((n / 2 - 1) * h * profondeur));
            barre.Maximum = profondeur;
            for (int z = 0; z < profondeur; z++)
            {
                Module1.fread(ImgBrute, 2U, (uint)(n * h), fichier);
                FiltrePasseHaut();
                RedressementNumerique(z);
                barre.Value = z + 1;
            }
            Module1.fclose(fichier);
            largeur = h;
            hauteur = n / 2 - 1;
            imageOriginal = (byte*)Module1.newTableau((uint)(largeur * hauteur * profondeur));
            imgTemp = new System.Drawing.Bitmap(largeur, hauteur);
            GarderOriginal();
            OriginPath = Marshal.PtrToStringAnsi((IntPtr)nomFichier);
        }

        /** Evenement : Lecture du fichier de configuration du dossier du volume
         */
        public void LireConfig()
        {
            foreach (string ligne in File.ReadAllLines(Path.Combine(chemin, FICHIER_CONFIG)))
            {
                string[] mots = ligne.Split('=');
                if (mots.Length != 2)
                {
                    continue;
                }
                string valeur = mots[1].Trim();
                switch (mots[0].Trim())
                {
                    case "DistanceHara": ParamDistanceHara = int.Parse(valeur); break;
                    case "QuantificationHara": ParamQuantificationHara = int.Parse(valeur); break;
                    case "DimHara": ParamDimHara = int.Parse(valeur); break;
                    case "DimCC": ParamDimCC = int.Parse(valeur); break;
                    case "DimRose": ParamDimRose = int.Parse(valeur); break;
                    case "TypeBinarisation": ParamTypeBinarisation = int.Parse(valeur); break;
                    case "K": ParamK = double.Parse(valeur, CultureInfo.InvariantCulture); break;
                    case "DimNiblack": ParamDimNiblack = int.Parse(valeur); break;
                    case "BinarisationGlobale": ParamBinarisationGlobale = int.Parse(valeur); break;
                    case "TypeWavelet": ParamTypeWavelet = valeur; break;
                    case "NbDecompositionWavelet": ParamNbDecompositionWavelet = int.Parse(valeur); break;
                    case "DimWaveletNiv1": ParamDimWaveletNiv1 = int.Parse(valeur); break;
                    case "DimWaveletNiv2": ParamDimWaveletNiv2 = int.Parse(valeur); break;
                    case "DimWaveletNiv3": ParamDimWaveletNiv3 = int.Parse(valeur); break;
                }
            }
        }

        /** Evenement : Croissance de région depuis un voxel
         *  entrée : int x, int y, int z -> germe
         *  sortie : la région (voxels 6-connexes dont le niveau de gris reste à SEUIL_CROISSANCE
         *           de celui du germe) dans tempCroissanceRegion, son maillage dans maillage
         *  retour : le nombre de voxels de la région
         */
        unsafe public int CroissanceDeRegion(int x, int y, int z)
        {
            int n = largeur * hauteur * profondeur;
            int germe = image[(z * hauteur + y) * largeur + x];
            byte* masque = (byte*)Module1.malloc((uint)n);
            Module1.free(tempCroissanceRegion);
            tempCroissanceRegion = (Coord3D*)Module1.malloc((uint)(n * sizeof(Coord3D)));
            int tete = 0, queue = 0;
            tempCroissanceRegion[queue++] = new Coord3D { x = x, y = y, z = z };
            masque[(z * hauteur + y) * largeur + x] = 1;
            while (tete < queue)
            {
                Coord3D c = tempCroissanceRegion[tete++];
                for (int v = 0; v < 6; v++)
                {
                    int nx = c.x + (v == 0 ? 1 : v == 1 ? -1 : 0);
                    int ny = c.y + (v == 2 ? 1 : v == 3 ? -1 : 0);
                    int nz = c.z + (v == 4 ? 1 : v == 5 ? -1 : 0);
                    if (nx < 0 || ny < 0 || nz < 0 || nx >= largeur || ny >= hauteur || nz >= profondeur) continue;
                    int p = (nz * hauteur + ny) * largeur + nx;
                    if (masque[p] == 0 && Math.Abs(image[p] - germe) <= SEUIL_CROISSANCE)
                    {
                        masque[p] = 1;
                        tempCroissanceRegion[queue++] = new Coord3D { x = nx, y = ny, z = nz };
                    }
                }
            }
            if (maillage != null)
            {
                CMaillageTriangleChRegion.Detruire(maillage);
            }
            maillage = CMaillageTriangleChRegion.Creer(masque, largeur, hauteur, profondeur);
            Module1.free(masque);
            return queue;
        }

        /** Evenement : Contraste (au sens de Tamura : écart type / kurtosis^(1/4)) d'un cube
         *  entrée : int x, int y, int z -> coin du cube, int taille -> son côté
         *  sortie : case Cvecto.CONTRASTE de caracterisation
         */
        unsafe public void ComputeContraste(int x, int y, int z, byte* image, int taille, int largeur, int hauteur)
        {
            double somme = 0, somme2 = 0, somme4 = 0;
            int nombre = 0;
            for (int k = z; k < Math.Min(z + taille, profondeur); k++)
                for (int j = y; j < Math.Min(y + taille, hauteur); j++)
                    for (int i = x; i < Math.Min(x + taille, largeur); i++)
                    {
                        somme += image[(k * hauteur + j) * largeur + i];
                        nombre++;
                    }
            double moyenne = somme / nombre;
            for (int k = z; k < Math.Min(z + taille, profondeur); k++)
                for (int j = y; j < Math.Min(y + taille, hauteur); j++)
                    for (int i = x; i < Math.Min(x + taille, largeur); i++)
                    {
                        double d = image[(k * hauteur + j) * largeur + i] - moyenne;
                        somme2 += d * d;
                        somme4 += d * d * d * d;
                    }
            double variance = somme2 / nombre;
            caracterisation->valeurs[Cvecto.CONTRASTE] = variance > 0 ? (float)(Math.Sqrt(variance) / Math.Pow(somme4 / nombre / (variance * variance), 0.25)) : 0;
        }

        /** Evenement : Caractéristiques de la rose des directions
         *  sortie : MoyRose (valeur moyenne), valMaxRose (maximum), DirMaxRose (élévation du
         *           maximum, en degrés), CoeffDirection ((max - moyenne) / max, 0 si la rose est
         *           uniforme) ; MoyRose, DirMaxRose et CoeffDirection dans les cases Cvecto.ROSE..
         */
        unsafe public void CalculeCaracRose()
        {
            double somme = 0;
            int maximum = -1, position = 0;
            for (int i = 0; i < 180 * 360; i++)
            {
                somme += rose[i];
                if (rose[i] > maximum)
                {
                    maximum = rose[i];
                    position = i;
                }
            }
            MoyRose = (float)(somme / (180 * 360));
            valMaxRose = maximum;
            DirMaxRose = position / 360;
            CoeffDirection = maximum > 0 ? (valMaxRose - MoyRose) / valMaxRose : 0;
            caracterisation->valeurs[Cvecto.ROSE] = MoyRose;
            caracterisation->valeurs[Cvecto.ROSE + 1] = DirMaxRose;
            caracterisation->valeurs[Cvecto.ROSE + 2] = CoeffDirection;
        }

        /** Evenement : Énergies des sous-bandes d'ondelettes sur un cube
         *  entrée : int x, int y, int z -> coin du cube, int dx, int dy, int dz -> ses côtés
         *  sortie : energiesWavelet : moyenne des carrés des coefficients de chaque sous-bande de
         *           détail (7 par niveau) sous le cube, puis de l'approximation du dernier niveau.
         *           La décomposition du volume est faite à la première demande.
         */
        unsafe public void calculeFeatureWavelet(int x, int y, int z, int dx, int dy, int dz)
        {
            if (wavelet == null)
            {
                LireConfig();
                waveletDecomposition(ParamTypeWavelet, ParamNbDecompositionWavelet);
            }
            int niveaux = wavelet->nbNiveaux;
            if (energiesWavelet == null || nbEnergiesWavelet != 7 * niveaux + 1)
            {
                Module1.free(energiesWavelet);
                nbEnergiesWavelet = 7 * niveaux + 1;
                energiesWavelet = (float*)Module1.malloc((uint)(4 * nbEnergiesWavelet));
            }
            int e = 0;
            for (int j = 1; j <= niveaux; j++)
            {
                for (int bande = 1; bande < 8; bande++)
                {
                    energiesWavelet[e++] = EnergieSousBande(j, bande & 1, (bande >> 1) & 1, bande >> 2, x, y, z, dx, dy, dz);
                }
            }
            energiesWavelet[e] = EnergieSousBande(niveaux, 0, 0, 0, x, y, z, dx, dy, dz);
        }

        // Moyenne des carrés des coefficients de la sous-bande (bx, by, bz) du niveau j sous le
        // cube ramené à l'échelle du niveau (un coefficient au moins).
        private unsafe float EnergieSousBande(int j, int bx, int by, int bz, int x, int y, int z, int dx, int dy, int dz)
        {
            int lx = wavelet->largeur >> j, ly = wavelet->hauteur >> j, lz = wavelet->profondeur >> j;
            int x0 = Math.Min(Math.Max(x, 0) >> j, lx - 1), y0 = Math.Min(Math.Max(y, 0) >> j, ly - 1), z0 = Math.Min(Math.Max(z, 0) >> j, lz - 1);
            int x1 = Math.Max(x0 + 1, Math.Min((x + dx) >> j, lx)), y1 = Math.Max(y0 + 1, Math.Min((y + dy) >> j, ly)), z1 = Math.Max(z0 + 1, Math.Min((z + dz) >> j, lz));
            double somme = 0;
            for (int k = z0; k < z1; k++)
                for (int b = y0; b < y1; b++)
                    for (int a = x0; a < x1; a++)
                    {
                        float c = wavelet->coefficients[((bz * lz + k) * wavelet->hauteur + by * ly + b) * wavelet->largeur + bx * lx + a];
                        somme += c * c;
                    }
            return (float)(somme / ((x1 - x0) * (y1 - y0) * (z1 - z0)));
        }

        /** Evenement : Classification des voxels par k-moyennes sur des caractéristiques de texture
         *  entrée : bool* choix -> 13 indicateurs : 0..6 Haralick (moyenne, variance, contraste,
         *           corrélation, entropie, homogénéité, uniformité), 7..10 composantes connexes
         *           (quantité, compacité moyenne, compacité variance, volume moyen), 11 rose des
         *           directions, 12 ondelettes
         *           bool sansBinarisation -> pas de composantes connexes
         *           int seuil -> seuil de la binarisation globale faite s'il n'y a pas d'image binaire
         *           int nbClasses, int nbIterations -> paramètres des k-moyennes
         *  sortie : imageSegmente, un niveau de gris par classe. Les caractéristiques sont prises
         *           un voxel sur PAS_MULTIRESOLUTION dans chaque axe, puis les classes remises à la
         *           pleine résolution par vote majoritaire des voisins (ComputeMaxUpSample).
         */
        public const int PAS_MULTIRESOLUTION = 2, PAS_ROSE = 15;

        unsafe public void CalculePixelFeatureMultiresolution(bool* choix, bool sansBinarisation, int seuil, int nbClasses, int nbIterations)
        {
            LireConfig();
            int[] casesHaralick = { 10, 12, 5, 8, 7, 11, 9 };
            bool haralick = false, cc = false;
            for (int i = 0; i < 7; i++) haralick |= choix[i];
            for (int i = 7; i < 11; i++) cc |= choix[i] && !sansBinarisation;
            bool brose = choix[11], dwt = choix[12];
            if (cc && imageNiBlack == null)
            {
                Binarisation((byte)seuil);
            }
            int pas = PAS_MULTIRESOLUTION;
            int l1 = (largeur + pas - 1) / pas, h1 = (hauteur + pas - 1) / pas, p1 = (profondeur + pas - 1) / pas, n1 = l1 * h1 * p1;
            caracvHara = (float**)Module1.malloc((uint)(n1 * 4));
            allocationMethodeTexture(l1, h1, p1, haralick, cc, false, brose, dwt, ParamDimHara, ParamDimCC, ParamDimRose, ParamDimWaveletNiv1, ParamDistanceHara, ParamQuantificationHara, ParamTypeWavelet, ParamNbDecompositionWavelet);
            int dimRose = ParamDimRose;
            byte* motifRose = (byte*)Module1.malloc((uint)(dimRose * dimRose * dimRose));
            System.Collections.Generic.List<bool> utilise = new System.Collections.Generic.List<bool>();
            for (int k = 0; k < n1; k++)
            {
                int x = k % l1 * pas, y = k / l1 % h1 * pas, z = k / (l1 * h1) * pas;
                float* vecteur = (float*)*(int*)((int)caracvHara + k * 4);
                int d = 0;
                if (haralick)
                {
                    CalculeFeatureHaralick2(x, y, z);
                    for (int i = 0; i < 7; i++) { vecteur[d++] = caracterisation->valeurs[casesHaralick[i]]; if (k == 0) utilise.Add(choix[i]); }
                }
                if (cc)
                {
                    CalculeFeatureCC2(x, y, z);
                    for (int i = 0; i < 4; i++) { vecteur[d++] = caracterisation->valeurs[Cvecto.QUANTITE + i]; if (k == 0) utilise.Add(choix[7 + i]); }
                }
                if (brose)
                {
                    runRose3(motifRose, Math.Max(0, Math.Min(x - dimRose / 2, largeur - dimRose - 1)), Math.Max(0, Math.Min(y - dimRose / 2, hauteur - dimRose - 1)),
                        Math.Max(0, Math.Min(z - dimRose / 2, profondeur - dimRose - 1)), dimRose, dimRose, dimRose, PAS_ROSE);
                    for (int i = 0; i < 3; i++) { vecteur[d++] = caracterisation->valeurs[Cvecto.ROSE + i]; if (k == 0) utilise.Add(true); }
                }
                if (dwt)
                {
                    int f = wavelet->fenX;
                    calculeFeatureWavelet(x - f / 2, y - f / 2, z - f / 2, f, f, f);
                    for (int i = 0; i < nbEnergiesWavelet; i++) { vecteur[d++] = energiesWavelet[i]; if (k == 0) utilise.Add(true); }
                }
            }
            Module1.free(motifRose);
            byte* classes = (byte*)Module1.malloc((uint)n1);
            KMoyennes(n1, utilise.ToArray(), nbClasses, nbIterations, classes);
            for (int k = 0; k < n1; k++)
            {
                Module1.free((void*)*(int*)((int)caracvHara + k * 4));
            }
            Module1.free(caracvHara);
            caracvHara = null;
            byte* liste = (byte*)Module1.malloc((uint)nbClasses);
            byte* compte = (byte*)Module1.malloc((uint)nbClasses);
            for (int c = 0; c < nbClasses; c++)
            {
                liste[c] = (byte)((c + 1) * 255 / nbClasses);
            }
            Module1.free(imageSegmente);
            imageSegmente = (byte*)Module1.malloc((uint)(largeur * hauteur * profondeur));
            for (int z = 0; z < profondeur; z++)
                for (int y = 0; y < hauteur; y++)
                    for (int x = 0; x < largeur; x++)
                    {
                        for (int c = 0; c < nbClasses; c++) compte[c] = 0;
                        imageSegmente[(z * hauteur + y) * largeur + x] = (byte)ComputeMaxUpSample(x / pas, y / pas, z / pas, classes, l1, h1, p1, liste, nbClasses, compte);
                    }
            Module1.free(liste);
            Module1.free(compte);
            Module1.free(classes);
        }

        // k-moyennes sur les vecteurs de caracvHara, réduits aux composantes utilisées et ramenés
        // chacune à [0, 255] ; centres de départ pris au plus loin les uns des autres. Écrit dans
        // classes le niveau de gris (c + 1) * 255 / nbClasses de la classe c de chaque vecteur.
        private unsafe void KMoyennes(int n, bool[] utilise, int nbClasses, int nbIterations, byte* classes)
        {
            int dim = 0;
            foreach (bool u in utilise) if (u) dim++;
            float[] donnees = new float[n * dim];
            for (int k = 0; k < n; k++)
            {
                float* vecteur = (float*)*(int*)((int)caracvHara + k * 4);
                for (int i = 0, d = 0; i < utilise.Length; i++)
                {
                    if (utilise[i]) donnees[k * dim + d++] = vecteur[i];
                }
            }
            for (int d = 0; d < dim; d++)
            {
                float mini = float.MaxValue, maxi = float.MinValue;
                for (int k = 0; k < n; k++) { mini = Math.Min(mini, donnees[k * dim + d]); maxi = Math.Max(maxi, donnees[k * dim + d]); }
                for (int k = 0; k < n; k++) donnees[k * dim + d] = maxi > mini ? (donnees[k * dim + d] - mini) * 255 / (maxi - mini) : 0;
            }
            float[] centres = new float[nbClasses * dim];
            int[] classe = new int[n];
            double[] distanceCentres = new double[n];
            for (int k = 0; k < n; k++) distanceCentres[k] = double.MaxValue;
            int choisi = 0;
            for (int c = 0; c < nbClasses; c++)
            {
                Array.Copy(donnees, choisi * dim, centres, c * dim, dim);
                for (int k = 0; k < n; k++)
                {
                    distanceCentres[k] = Math.Min(distanceCentres[k], Distance(donnees, k, centres, c, dim));
                    if (distanceCentres[k] > distanceCentres[choisi]) choisi = k;
                }
            }
            for (int iteration = 0; iteration < nbIterations; iteration++)
            {
                bool change = false;
                for (int k = 0; k < n; k++)
                {
                    int meilleure = 0;
                    double plusProche = Distance(donnees, k, centres, 0, dim);
                    for (int c = 1; c < nbClasses; c++)
                    {
                        double distance = Distance(donnees, k, centres, c, dim);
                        if (distance < plusProche) { plusProche = distance; meilleure = c; }
                    }
                    change |= iteration == 0 || meilleure != classe[k];
                    classe[k] = meilleure;
                }
                if (!change) break;
                int[] effectifs = new int[nbClasses];
                Array.Clear(centres, 0, centres.Length);
                for (int k = 0; k < n; k++)
                {
                    effectifs[classe[k]]++;
                    for (int d = 0; d < dim; d++) centres[classe[k] * dim + d] += donnees[k * dim + d];
                }
                for (int c = 0; c < nbClasses; c++)
                    for (int d = 0; d < dim; d++)
                        centres[c * dim + d] /= Math.Max(1, effectifs[c]);
            }
            for (int k = 0; k < n; k++)
            {
                classes[k] = (byte)((classe[k] + 1) * 255 / nbClasses);
            }
        }

        private static double Distance(float[] donnees, int k, float[] centres, int c, int dim)
        {
            double somme = 0;
            for (int d = 0; d < dim; d++)
            {
                double ecart = donnees[k * dim + d] - centres[c * dim + d];
                somme += ecart * ecart;
            }
            return somme;
        }
    }
}
