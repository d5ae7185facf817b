/*
 * Uploads four lines of a text file to a device on a serial port and reports the outcome as a
 * numeric status code. The caller sets the port name through SetSerialPortName and the path
 * through FileToUpload, then calls UploadFile. UploadFile reads and length-checks the lines, opens
 * the port, sends four packets that each start with a header the device must acknowledge, and
 * closes the port again. The result is kept in LastStatusCode and any exception text in
 * ExceptionMessage, and RetLastStatusCodeAsText turns the two into a message for the user.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Ports;

/// <summary>
/// Holds one SerialPort for its whole lifetime; UploadFile opens and closes it on every call, so
/// settings changed between calls apply to the next upload.
/// </summary>
public class CDataManager : IDisposable
{
    //local variables
    private string mysException;
    /// <summary>
    /// Path read by UploadFile; a null path or a missing file ends in status 1 through the outer
    /// catch blocks.
    /// </summary>
    private string mysFileToUpload;
    /// <summary>
    /// Only one code is kept: within an upload a later error overwrites an earlier one, and each
    /// upload starts again from 0.
    /// </summary>
    private UInt32 muiLastStatusCode;

    //serial port variables
    private SerialPort mysp;

    //constructor
    public CDataManager()
    {
        //initialize COMPort
        this.mysp = new SerialPort();
        // 9600 baud, 8 data bits, no parity, one stop bit and no flow control; reads wait up to
        // 5000 ms and writes up to 1000 ms before a TimeoutException, which UploadFile reports as
        // status 16.
        this.mysp.BaudRate = 9600;
        this.mysp.DataBits = 8;
        this.mysp.StopBits = StopBits.One;
        this.mysp.Handshake = Handshake.None;
        this.mysp.DtrEnable = false;
        this.mysp.Parity = Parity.None;
        this.mysp.ReadBufferSize = 2048;
        this.mysp.ReadTimeout = 5000;
        this.mysp.RtsEnable = false;
        this.mysp.WriteBufferSize = 2048;
        this.mysp.WriteTimeout = 1000;

        // Starting at 0 means RetLastStatusCodeAsText reports success if it is called before any
        // upload.
        this.LastStatusCode = 0;
        return;
    }

    //getters setters
    public string ExceptionMessage
    {
        get { return this.mysException; }
        set { this.mysException = value; }
    }

    public string FileToUpload
    {
        get { return this.mysFileToUpload; }
        set { this.mysFileToUpload = value; }
    }

    public UInt32 LastStatusCode
    {
        get { return this.muiLastStatusCode; }
        set { this.muiLastStatusCode = value; }
    }

    // methods
    public UInt32 UploadFile()
    {
        // RetLastStatusCodeAsText declares the same codes locally, so a new code has to be added
        // in both methods.
        const UInt32 STATUS_CODE_OK = 0;
        const UInt32 STATUS_CODE_FILE_READ_ERROR = 1;
        const UInt32 STATUS_CODE_RETREIVED_LONG_STRING = 2;
        const UInt32 STATUS_CODE_INVALID_PARAMETERS = 3;
        const UInt32 STATUS_CODE_CANNOT_CONNECT = 4;
        const UInt32 STATUS_CODE_PACKET_SEND_PHASE_ERR = 8;
        const UInt32 STATUS_CODE_MAIN_LOOP_TIMEOUT = 16;

        //variables
        StreamReader objStreamToUpload = null;
        string sTrainNumber;
        string sReceivedANSWER;
        string sAnswerText;
        string sTrainTime;
        string sTrainText;
        UInt32 uLastChunk;
        UInt32 uStatus;

        //set CODE_OK
        this.LastStatusCode = STATUS_CODE_OK;

        //try to get lines to strings
        try
        {
            //try to open file for reading
            objStreamToUpload = new StreamReader(this.FileToUpload, Encoding.ASCII);
            
            // Read lines from file
            sTrainNumber = objStreamToUpload.ReadLine();
            // The file is read in the order number, text, time, answer, and the packets send the
            // lines in that same order; if the file has fewer than four lines ReadLine returns
            // null, and the length checks below throw into the outer catch as status 1.
            sTrainText = objStreamToUpload.ReadLine();
            sTrainTime = objStreamToUpload.ReadLine();
            sAnswerText = objStreamToUpload.ReadLine();

            // Check strings lenght
            if (sTrainNumber.Length > 6) /* TRAINNUM */
            {
                this.LastStatusCode = STATUS_CODE_RETREIVED_LONG_STRING;
            }

            // All four checks run even after one has failed, and each failure sets the same code
            // 2; the limits are 6 characters for the first and third lines and 200 for the second
            // and fourth.
            if (sTrainTime.Length > 6) /* TRAINTS */
            {
                this.LastStatusCode = STATUS_CODE_RETREIVED_LONG_STRING;
            }

            if (sTrainText.Length > 200) /* TRAINTXT */
            {
                this.LastStatusCode = STATUS_CODE_RETREIVED_LONG_STRING;
            }

            if (sAnswerText.Length > 200) /* ANSWER */
            {
                this.LastStatusCode = STATUS_CODE_RETREIVED_LONG_STRING;
            }

            // The port is touched only when every line has passed its length check.
            if (this.LastStatusCode == STATUS_CODE_OK)
            {
                //try to open and write to COMPort
                try
                {
                    // Any exception thrown by Open is caught below and reported as status 4.
                    if (this.mysp.IsOpen == false)
                    {
                        this.mysp.Open();
                    }

                    if (this.mysp.IsOpen == true)
                    {
                        // Start sending packets to the present board
                        // Packet 1
                        this.mysp.WriteLine("WDPA");
                        // WriteLine appends SerialPort.NewLine, which is "\n" by default, and
                        // ReadLine reads up to that "\n" without returning it, so a reply ending
                        // in "\r\n" arrives still holding its "\r"; that is why the reply is
                        // compared with "WDPAA\r".
                        sReceivedANSWER = this.mysp.ReadLine();
                        // A wrong reply sets status 8, but sending goes on with the next packet,
                        // and a later success does not reset the code.
                        if (sReceivedANSWER.Equals("WDPAA\r"))
                        {
                            this.mysp.WriteLine(sTrainNumber);
                            sReceivedANSWER = this.mysp.ReadLine();
                            if (!sReceivedANSWER.Equals("WDPAA\r"))
                            {
                                muiLastStatusCode = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                            }
                        }
                        else
                        {
                            this.LastStatusCode = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                        }

                        //Packet 2
                        uLastChunk = (uint)sTrainText.Length / 64;
                        // uLastChunk is the index of the final chunk, length / 64. For a
                        // 150-character text it is 2: chunks 0 and 1 send characters 0 to 63 and
                        // 64 to 127, and chunk 2 sends the remaining 22. For exactly 128
                        // characters the final chunk is empty, so only the line ending goes out;
                        // an empty text sends one WDPB followed by just a line ending.
                        int iChunk = 0;
                        uStatus = STATUS_CODE_OK;

                        // Every chunk gets its own WDPB header and acknowledgement. Only the last
                        // chunk goes out with WriteLine and so ends the line; earlier chunks use
                        // Write. The loop ends after the last chunk or after its own first failure;
                        // uStatus holds that failure, as an earlier packet's stays in LastStatusCode.
                        do
                        {
                            this.mysp.WriteLine("WDPB");
                            sReceivedANSWER = this.mysp.ReadLine();
                            if (sReceivedANSWER.Equals("WDPBA\r"))
                            {
                                uint uChunkStart = (uint)iChunk * 64;

                                // The final chunk takes everything from its offset to the end,
                                // which is 0 to 63 characters.
                                if (iChunk == uLastChunk)
                                {
                                    this.mysp.WriteLine(sTrainText.Substring((int)uChunkStart));
                                }
                                else
                                {
                                    this.mysp.Write(sTrainText.Substring((int)uChunkStart, 64));
                                }

                                // Because the counter advances here, the break below fires right
                                // after the final chunk has been sent; after a rejected header the
                                // counter stays where it is, and only uStatus ends the loop.
                                iChunk = iChunk + 1;

                                sReceivedANSWER = this.mysp.ReadLine();
                                if (!sReceivedANSWER.Equals("WDPBA\r"))
                                {
                                    muiLastStatusCode = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                                    uStatus = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                                }
                            }
                            else
                            {
                                this.LastStatusCode = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                                uStatus = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                            }

                            if (iChunk > uLastChunk)
                            {
                                break;
                            }

                        } while (STATUS_CODE_OK == uStatus);

                        //Packet 3
                        this.mysp.WriteLine("WDPC");
                        // Packet 3 sends the third line the same way packet 1 sends the first: one
                        // header and one line, each acknowledged with "WDPCA\r".
                        sReceivedANSWER = this.mysp.ReadLine();
                        if (sReceivedANSWER.Equals("WDPCA\r"))
                        {
                            this.mysp.WriteLine(sTrainTime);
                            sReceivedANSWER = this.mysp.ReadLine();
                            if (!sReceivedANSWER.Equals("WDPCA\r"))
                            {
                                muiLastStatusCode = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                            }
                        }
                        else
                        {
                            this.LastStatusCode = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                        }

                        //Packet 4
                        uLastChunk = (uint)sAnswerText.Length / 64;
                        iChunk = 0;
                        uStatus = STATUS_CODE_OK;

                        do
                        {
                            this.mysp.WriteLine("WDPD");
                            sReceivedANSWER = this.mysp.ReadLine();
                            if (sReceivedANSWER.Equals("WDPDA\r"))
                            {
                                uint uChunkStart = (uint)iChunk * 64;

                                if (iChunk == uLastChunk)
                                {
                                    this.mysp.WriteLine(sAnswerText.Substring((int)uChunkStart));
                                }
                                else
                                {
                                    this.mysp.Write(sAnswerText.Substring((int)uChunkStart, 64));
                                }

                                iChunk = iChunk + 1;

                                sReceivedANSWER = this.mysp.ReadLine();
                                if (!sReceivedANSWER.Equals("WDPDA\r"))
                                {
                                    muiLastStatusCode = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                                    uStatus = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                                }
                            }
                            else
                            {
                                this.LastStatusCode = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                                uStatus = STATUS_CODE_PACKET_SEND_PHASE_ERR;
                            }

                            if (iChunk > uLastChunk)
                            {
                                break;
                            }

                        } while (STATUS_CODE_OK == uStatus);

                        // No reply is read for WDEND, so it has no effect on the status.
                        this.mysp.WriteLine("WDEND");
                    }
                    else
                    {
                        this.LastStatusCode = STATUS_CODE_CANNOT_CONNECT;
                    }
                }
                catch (System.TimeoutException err)
                {
                    // A read or a write that runs past ReadTimeout or WriteTimeout ends up here as
                    // status 16, and its exception text is kept for the message.
                    this.ExceptionMessage = string.Copy(err.Message);
                    this.LastStatusCode = STATUS_CODE_MAIN_LOOP_TIMEOUT;
                }
                catch (System.IO.IOException err)
                {
                    // Port I/O errors, and any other exception raised while talking to the device,
                    // give status 4.
                    this.ExceptionMessage = string.Copy(err.Message);
                    this.LastStatusCode = STATUS_CODE_CANNOT_CONNECT;
                }
                catch (Exception err)
                {
                    this.ExceptionMessage = string.Copy(err.Message);
                    this.LastStatusCode = STATUS_CODE_CANNOT_CONNECT;
                }
                finally
                {
                    // The port is closed on every way out of the transfer, so the next UploadFile
                    // call can open it again.
                    if (this.mysp != null)
                    {
                        if (this.mysp.IsOpen == true)
                        {
                            this.mysp.Close();
                        }
                    }
                }
            }
        }
        catch (System.IO.IOException err)
        {
            // The inner try catches all of its own exceptions, so only errors from opening or
            // reading the file, or from the length checks, reach this point.
            this.ExceptionMessage = string.Copy(err.Message);
            this.LastStatusCode = STATUS_CODE_FILE_READ_ERROR;
        }
        catch (Exception err)
        {
            this.ExceptionMessage = string.Copy(err.Message);
            this.LastStatusCode = STATUS_CODE_FILE_READ_ERROR;
        }
        finally
        {
            // The reader is the first thing created, so it is null only when its constructor
            // failed.
            if (objStreamToUpload != null)
            {
                //close the file
                objStreamToUpload.Close();
            }
        }

        // The same value stays in LastStatusCode for RetLastStatusCodeAsText.
        return this.LastStatusCode;
    }

    /// <summary>
    /// Has to be called before UploadFile; the name takes effect at the next Open, and SerialPort
    /// throws if it is changed while the port is open.
    /// </summary>
    public void SetSerialPortName(string sName)
    {
        this.mysp.PortName = sName;
        return;
    }

    public string RetLastStatusCodeAsText()
    {
        const UInt32 STATUS_CODE_OK = 0;
        const UInt32 STATUS_CODE_FILE_READ_ERROR = 1;
        const UInt32 STATUS_CODE_RETREIVED_LONG_STRING = 2;
        const UInt32 STATUS_CODE_INVALID_PARAMETERS = 3;
        const UInt32 STATUS_CODE_CANNOT_CONNECT = 4;
        const UInt32 STATUS_CODE_PACKET_SEND_PHASE_ERR = 8;
        const UInt32 STATUS_CODE_MAIN_LOOP_TIMEOUT = 16;

        string sRetString = "";
        // Codes 1, 4 and 16 append ExceptionMessage to the text; code 3 and any unknown value get
        // the generic text.
        switch (this.LastStatusCode)
        {
            case STATUS_CODE_OK:
                sRetString = "Nahrání dat proběhlo úspěšně.";
                break;

            case STATUS_CODE_FILE_READ_ERROR:
                sRetString = "Nelze číst ze souboru.\r\nDoplňující informace: " + this.ExceptionMessage;
                break;

            case STATUS_CODE_RETREIVED_LONG_STRING:
                sRetString = "Vstupní řetězce v souboru jsou příliš dlouhé (6 znaků/200 znaků).";
                break;

            case STATUS_CODE_CANNOT_CONNECT:
                sRetString = "Nelze uskutečnit přenos.\r\nDoplňující informace: " + this.ExceptionMessage;
                break;

            case STATUS_CODE_PACKET_SEND_PHASE_ERR:
                sRetString = "Příjemce nepotvrdil odeslaná data.";
                break;

            case STATUS_CODE_MAIN_LOOP_TIMEOUT:
                sRetString = "Příjemce neodpověděl.\r\nDoplňující informace: " + this.ExceptionMessage;
                break;

            case STATUS_CODE_INVALID_PARAMETERS:
            default:
                sRetString = "Nedokumentovaná chyba.";
                break;
        }

        return sRetString;
    }

    /// <summary>
    /// Returns the port object itself, so a caller can change other settings before UploadFile;
    /// this is the same instance that UploadFile opens and closes.
    /// </summary>
    public SerialPort COMPort
    {
        get { return this.mysp; }
    }

    protected virtual void Dispose(bool disposing)
    {
        return;
    }

    /// <summary>
    /// Calls the virtual overload with true and suppresses finalization; a derived class releases
    /// its own resources by overriding Dispose(bool).
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
        return;
    }
}
