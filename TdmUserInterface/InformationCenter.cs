/*
 * Declares a single method for handing a text string to an implementer.
 */
using System;
using System.Windows.Forms;

namespace TdmUserInterface
{
    public interface InformationCenter
    {
        void setInformation(String s);
    }
}
