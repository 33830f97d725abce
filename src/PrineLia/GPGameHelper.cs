/*
 * Static helpers that sort phone from tablet, create folders in the temporary cache and persistent
 * storage, test one screen resolution and load an image file into a texture. No state is kept
 * between calls.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Helper class for game use
/// </summary>
namespace PrineLia
{
    public class GPGameHelper
    {
        /// <summary>
        /// 判断是手机还是平板
        /// </summary>
        /// <returns></returns>
        public static bool IsPhone()
        {
            // The device model name decides first; any other device falls back to the physical
            // screen size.
            if(SystemInfo.deviceModel.Contains("iPhone"))
            {
                return true;
            }else if(SystemInfo.deviceModel.Contains("iPad"))
            {
                return false;
            }
            // Pixels divided by dpi give inches. For example, 1080x1920 at 400 dpi gives 2.7 by
            // 4.8 inches, a diagonal of about 5.5, so it counts as a phone.
            float _widthInches = Screen.width / Screen.dpi;
            float _heightInches = Screen.height / Screen.dpi;
            float _diagonalInches = Mathf.Sqrt(_widthInches * _widthInches + _heightInches * _heightInches);

            if (_diagonalInches > 6.5f)
            { // 如果大于6.5寸，我们认为是平板
                return false;
            }
            return true;
        }


        /// <summary>
        /// Creates the folder if it is missing and returns its path. On an IOException it logs the
        /// error and returns an empty string, which callers must check for.
        /// </summary>
        public static string GetFolderInTemp(string folderName)
        {
            string _folderPath = Path.Combine(Application.temporaryCachePath, folderName);
            try
            {
                if (!Directory.Exists(_folderPath))
                {
                    Directory.CreateDirectory(_folderPath);
                }
            }
            catch (IOException ioex)
            {
                UnityEngine.Debug.Log(ioex);
                return string.Empty;
            }
            return _folderPath;
        }

        /// <summary>
        /// Works the same as GetFolderInTemp, but under persistentDataPath.
        /// </summary>
        public static string GetFolderInPersist(string folderName)
        {
            string _folderPath = Path.Combine(Application.persistentDataPath, folderName);
            try
            {
                if (!Directory.Exists(_folderPath))
                {
                    Directory.CreateDirectory(_folderPath);
                }
            }
            catch (IOException ioex)
            {
                UnityEngine.Debug.Log(ioex);
                return string.Empty;
            }
            return _folderPath;
        }

        /// <summary>
        /// Determines whether this instance is iphone X.
        /// </summary>
        public static bool IsIphoneX()
        {
            //the resolution of iphonex is 1125*2436, ipad pro 12.9 inch is 2732*2048 
            if (Screen.width == 1125 && Screen.height == 2436)
                return true;
            // Only the exact portrait size 1125x2436 matches; the landscape 2436x1125 returns
            // false.
            return false;
        }

        /// <summary>
        /// 高级特效开关
        /// </summary>
        public static bool IsSupportAdvancedEffect()
        {
            // Always false, so advanced effects stay off.
            return false;
        }


        /// <summary>
        /// 加载本地文件
        /// </summary>
        public static Texture2D LoadImgFromFile(string filePath)
        {
            // Stays null when the file does not exist.
            Texture2D _tex = null;

            if (File.Exists(filePath))
            {
                byte[] _data = File.ReadAllBytes(filePath);
                // The 2x2 size is only a starting value; LoadImage resizes the texture to the
                // decoded image.
                _tex = new Texture2D(2, 2);
                _tex.LoadImage(_data);
            }

            return _tex;
        }
    }
}
