/*
 * Checks that a customer saved through DbCustomer is written encrypted but reads back whole, and
 * that the main form fills its text boxes from a stored customer.
 */
using System.Windows.Forms;
using Xunit;

namespace valtavex
{
    public class StartTests : TestData
    {
        [Fact]
        public void SavedCustomerComesBackWholeAndIsStoredEncrypted()
        {
            DbCustomer db = new DbCustomer();
            db.saveWithEncrypt(Customer("0123456789ABCDEF", "M001", "山田太郎", "03-1234-5678", "taro@example.jp"));

            // Only the card id and member id stay readable, as the first two fields. Name and mail
            // must not appear in plain text.
            string row = Lines(def.MM_PATH_CUSTOMER_CSV)[0];
            Assert.DoesNotContain("山田太郎", row);
            Assert.DoesNotContain("taro@example.jp", row);
            Assert.StartsWith("0123456789ABCDEF,M001,", row);

            // Loading by card id decrypts every field, including notifyMailFlg, which the Customer
            // helper set to 1.
            TblCustomer tbl = db.loadWithDecrypt("0123456789ABCDEF");
            Assert.Equal("山田太郎", tbl.name);
            Assert.Equal("03-1234-5678", tbl.tel);
            Assert.Equal("taro@example.jp", tbl.mail_address);
            Assert.Equal("1", tbl.notifyMailFlg);
        }

        [Fact]
        public void MainWindowShowsLoadedCustomer()
        {
            new DbCustomer().saveWithEncrypt(Customer("C1", "M001", "山田太郎", "03-1234-5678", "taro@example.jp"));
            using (Form1 form = new Form1())
            {
                form.Show();
                // pload_data looks the customer up by card id and fills the named text boxes,
                // which Find locates among nested controls.
                form.pload_data("C1");
                Assert.Equal("M001", Find<TextBox>(form, "textBoxStapoId").Text);
                Assert.Equal("山田太郎", Find<TextBox>(form, "textBoxName").Text);
                Assert.Equal("03-1234-5678", Find<TextBox>(form, "textBoxTel").Text);
                Assert.Equal("taro@example.jp", Find<TextBox>(form, "textBoxMail").Text);
            }
        }
    }
}
