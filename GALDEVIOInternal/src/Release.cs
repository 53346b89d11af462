/*
 * Holds a release's date and version string, read and written through getter and setter methods
 * rather than properties. Neither value is validated, so either can be replaced freely.
 */
using System;

public class Release
{
    private DateTime date;   
    private String version;

    public Release(DateTime date, String version)
    {
        this.date = date;        
        this.version = version;
    }
     
    public DateTime getDate(){
         return date;
     }

    public void setDate(DateTime date)
    {
        this.date = date;
    }

    public String getVersion()
    {
        return version;
    }

    public void setVersion(String version)
    {
        this.version = version;
    }
}
