/*
 * Has only the success code and reason inherited from VelriBexBaseDto.
 */
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex;
public class SendEmailDto : VelriBexBaseDto
{
}
