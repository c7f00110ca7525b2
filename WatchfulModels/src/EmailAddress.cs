/*
 * Email recipient entry keyed by its address, which is also annotated for email-format validation.
 * It has separate flags for the main and the secondary mailing list.
 */
using System.ComponentModel.DataAnnotations;

namespace WatchfulModels;

public class EmailAddress
{
	public EmailAddress()
	{
	}

	public EmailAddress(string emailAddress, string description, bool mainEmailList, bool secondaryEmailList)
	{
		Address = emailAddress;
		Description = description;
		this.MainEmailList = mainEmailList;
		this.SecondaryEmailList = secondaryEmailList;
	}

	[Key][EmailAddress] public string Address { get; set; } = "";
	public string Description { get; set; } = "";
	public bool MainEmailList { get; set; }
	public bool SecondaryEmailList { get; set; }
}
