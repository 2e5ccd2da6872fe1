using System;
using System.Drawing;
using System.Reflection;
using System.Drawing.Imaging;

namespace Braroren.KeyTouch
{
    public class AlphaImage : IDisposable
    {
        private Size _size = Size.Empty;
        private string _fileName;
        private Image _image;
        public string FileName
        {
            get { return _fileName; }
        }
        public Size Size
        {
            get
            {
                if (_size == Size.Empty)
                {
                    _size.Width = this.Image.Width;
                    _size.Height = this.Image.Height;
                }
                return _size;
            }
        }
        public Image Image
        {
            get { return _image; }
            set
            {
                if (_image == value)
                    return;

                _image = value;
            }
        }

        /// <summary>
        /// Constructeur à partir du fichier précisé.
        /// </summary>
        /// <param name="imageFileName">nom et chemin de l'image</param>
        /// <returns>retourne l'image</returns>
        public static AlphaImage CreateFromFile(string imageFileName)
        {
            AlphaImage ret = new AlphaImage();
            ret.Image = new Bitmap(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(imageFileName)));
            ret._fileName = imageFileName;
            return ret;
        }

        /// <summary>
        /// Retourne l'image vide par défaut.
        /// </summary>
        /// <returns>Image vide</returns>
        public static AlphaImage GetDefaultImage()
        {
            return GetResourcesImage("default.image.png");
        }


        public static AlphaImage GetResourcesImage(string name)
        {
            AlphaImage ret = new AlphaImage();
            ret.Image = new Bitmap(Assembly.GetCallingAssembly().GetManifestResourceStream("Braroren.KeyTouch.Plugin.Resources." + name));
            return ret;
        }

        /// <summary>
        /// Libère la memoire.
        /// </summary>
        public void Dispose()
        {
            if (_image != null)
                _image.Dispose();
        }

        /// <summary>
        /// Dessine l'image dans le graphique à la position et aux dimensions précisees.
        /// </summary>
        /// <param name="gx">Graphics</param>
        /// <param name="x">position x</param>
        /// <param name="y">position y</param>
        /// <param name="width">largeur</param>
        /// <param name="height">hauteur</param>
        public void Draw(Graphics gx, int x, int y, int width, int height)
        {
            Draw(gx, new Rectangle(x, y, width, height));
        }

        /// <summary>
        /// Dessine l'image dans le graphique aux dimensions precisees.
        /// </summary>
        /// <param name="gx">Graphics</param>
        /// <param name="bounds">position et dimensions</param>
        public void Draw(Graphics gx, Rectangle bounds)
        {
            try
            {
                gx.DrawImage(_image, bounds);
            }
            catch (System.Exception ex)
            {
            	
                //L'image est potentiellement corrompue. Essayer de recharger l'image.
                if (!String.IsNullOrEmpty(_fileName))
                {
                    ResourceManager.ReloadAlphaImage(_fileName);
                }

                //Dessiner un rectangle rouge a la place de l'image.
                using (Brush br = new SolidBrush(Color.Red))
                {
                    gx.FillRectangle(br, bounds);
                }
                KeyTouchApplication.Log("Erreur dans AlphaImage.Draw [NOT WindowsCE]", ex);
            }
        }

    }
}
