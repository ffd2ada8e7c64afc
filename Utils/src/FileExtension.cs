namespace Utils
{
    //后缀魔术字
    public enum FileExtension
    {
         /// <summary>
         /// Values are fixed numbers, not a sequence. VALIDFILE sits apart from the rest.
         /// </summary>
         JPG = 255216,
         GIF = 7173,
         PNG = 13780,
         SWF = 6787,
         RAR = 8297,
         ZIP = 8075,
         _7Z = 55122,
         VALIDFILE = 9999999
    }
}
