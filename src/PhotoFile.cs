/*
 * Three plain data holders with public fields and no checks. PhotoFile pairs a style and view with
 * a modification time. PhotoProperty groups style, type, view, gender and size values with a
 * backup file name. PhotoSplitProduct ties a split sku, style and color to a source sku, style and
 * color, plus a file.
 */
using System;


using System.Net.Mail;
using System.Net.Mime;


/// <summary>
/// output standard result of photo
/// </summary>
public class PhotoFile
{
    /// <summary>
    /// Leaves styleid and view null and modifydate at DateTime.MinValue.
    /// </summary>
    public PhotoFile()
    { }
    public PhotoFile(string StyleID, string View, DateTime ModifyDate)
    {
        this.styleid = StyleID;
        this.view = View;
        this.modifydate = ModifyDate;
    }

    public string styleid;
    public string view;
    public DateTime modifydate;
}
/// <summary>
/// output symbol property of photo 
/// </summary>
public class PhotoProperty
{
    public PhotoProperty()
    { }
    /// <summary>
    /// The parameter backupFile has the same name as the field, so the assignment needs this to
    /// reach the field.
    /// </summary>
    public PhotoProperty(string StyleID, string TypeID, string ViewID, string GenderID, string SizeID, string backupFile)
    {
        this.styleid = StyleID;
        this.typeid = TypeID;
        this.viewid = ViewID;
        this.genderid = GenderID;
        this.sizeid = SizeID;
        this.backupFile = backupFile;
    }

    public string typeid;
    public string viewid;
    public string genderid;
    public string sizeid;
    public string backupFile;
    public string styleid;
}
public class PhotoSplitProduct
{
    public PhotoSplitProduct()
    { }
    /// <summary>
    /// All seven parameters are strings, so arguments passed in the wrong order still compile.
    /// </summary>
    public PhotoSplitProduct(string SplitedSku, string SplitedStyle, string SplitedColorID, string SourceSku, string SourceStyle, string SourceColorID, string SplitedFile)
    {
        this.splitedSku = SplitedSku;
        this.splitedStyle = SplitedStyle;
        this.splitedColorID = SplitedColorID;
        this.sourceSku = SourceSku;
        this.sourceStyle = SourceStyle;
        this.sourceColorID = SourceColorID;
        this.splitedFile = SplitedFile;
    }
    public string splitedSku;
    public string splitedStyle;
    public string splitedColorID;

    public string sourceSku;
    public string sourceStyle;
    public string sourceColorID;

    public string splitedFile;
}
