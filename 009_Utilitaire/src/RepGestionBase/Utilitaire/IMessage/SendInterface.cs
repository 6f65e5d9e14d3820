/*
 * Defines mail priority levels with French display descriptions, and the choices for compressing
 * message attachments.
 */
namespace RepGestionBase.Utilitaire.IMessage
{
    public enum IMailPriorities
    {
        [System.ComponentModel.Description("Haute")]
        High = 10,
        [System.ComponentModel.Description("Moyenne")]
        Medium = 50,
        [System.ComponentModel.Description("Basse")]
        Low = 90
    }

    public enum UMessageAttachmentZipMethod
    {
        Auto = 0,
        NoCompression = 1,
        Zip = 2
    }

}
